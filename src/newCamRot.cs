/*
 * Gives the flight camera a free orbit mode near the water surface. Each physics step, FixedUpdate
 * detaches the stock camera onto a new pivot object when the vessel is low in dense air, and hands
 * it back when the view switches to IVA or Internal. While the static ManualControl flag is set,
 * LateUpdate turns the pivot from mouse drag, scales the distance from the wheel, and puts the
 * camera back on the vessel. All camera state lives in the static camFreeMode class, so a vessel
 * change, a cockpit view and OnDestroy all undo it through RestoreCameraParent.
 */
using System;
using UnityEngine;

[KSPAddon(KSPAddon.Startup.Flight, false)]

public class newCamRot : MonoBehaviour
{
    /// <summary>
    /// Degrees of yaw for the current frame. Both angles are reset at the start of every
    /// manual-control frame, so the view only turns while the right button is held.
    /// </summary>
    private float _cameraX;
    private float _cameraY;
    /// <summary>
    /// Distance from the pivot to the camera. It is kept across frames and clamped to the flight
    /// camera's own zoom limits whenever the wheel moves.
    /// </summary>
    public float CameraDistance = 50f;
    public string lastVesselChecked;
    public bool partHasUWCam = false;
    private bool cameraWasManual = false;


    public void Update()
    {
        if(HighLogic.LoadedSceneIsFlight)
        {
            // Vessels are compared by name, so a switch between two vessels with the same name is
            // not seen as a change. The first frame, while this field is still null, counts as a
            // change.
            if (FlightGlobals.ActiveVessel.vesselName != this.lastVesselChecked)
            {
            print("KerPlunk!: Vessel has recently changed or initialized!");
            // The detached camera sits on a pivot that follows the old vessel, so it is handed
            // back before the new vessel is checked.
            camFreeMode.RestoreCameraParent();
            lastVesselChecked = FlightGlobals.ActiveVessel.vesselName;
            partHasUWCam = false;
            lookForUWCamPart();
            }
        }
    }

    public void lookForUWCamPart()
    {
        //if found set to true
        if(partHasUWCam == false)
        {
            // Both branches set the flag, so any active vessel, kerbal or craft, gets the free
            // camera. Only a kerbal is logged.
            if(FlightGlobals.ActiveVessel.isEVA == true)
             {
                 partHasUWCam = true;
                 print("KerPlunk!: Found kerbal assigning water camera.");
             }
             else if(FlightGlobals.ActiveVessel.isEVA == false)
             {
                 partHasUWCam = true;
             }
        }
    }

    private void LateUpdate()
    {
        try{cameraManualControl();}catch{print("KerPlunk!: cameraManualControl Exception!");}
    }

   private void cameraManualControl()
    {
        if (!camFreeMode.ManualControl) return;

        _cameraX = 0f;
        _cameraY = 0f;


        if (Input.GetMouseButton(1))
        {
            _cameraX = Input.GetAxis("Mouse X") * camFreeMode.CameraSpeed;
            _cameraY = Input.GetAxis("Mouse Y") * camFreeMode.CameraSpeed;
        }

        if (GameSettings.AXIS_MOUSEWHEEL.GetAxis() != 0f)
        {
            // The wheel scales the distance rather than adding to it. At 50 m, with a wheel value
            // of 0.1 and a zoomScaleFactor of 2, the result is 50 × (1 − 0.2) = 40 m, before
            // clamping to minDistance and maxDistance.
            CameraDistance = Mathf.Clamp(
                CameraDistance *
                (1f - GameSettings.AXIS_MOUSEWHEEL.GetAxis() * camFreeMode.ActiveFlightCamera.zoomScaleFactor),
                camFreeMode.ActiveFlightCamera.minDistance, camFreeMode.ActiveFlightCamera.maxDistance);
        }

        // Horizontal drag yaws the pivot about local up, taken as the reverse of gravity. The
        // camera is parented to the pivot, so it swings around with it.
        camFreeMode.ActiveCameraPivot.transform.RotateAround(camFreeMode.ActiveCameraPivot.transform.position,
            -1 * FlightGlobals.getGeeForceAtPosition(camFreeMode.ActiveCameraPivot.transform.position).normalized, _cameraX);
        // Pitch uses the camera's right axis after the yaw above has already moved it.
        camFreeMode.ActiveCameraPivot.transform.RotateAround(camFreeMode.ActiveCameraPivot.transform.position,
            -1 * camFreeMode.ActiveFlightCamera.transform.right, _cameraY);


        // The pivot is moved back onto the vessel after rotating, so the camera follows it, and the
        // camera stands CameraDistance from the pivot, along its view.
        camFreeMode.ActiveCameraPivot.transform.position = FlightGlobals.ActiveVessel.transform.position;
        // The camera is placed from its own forward vector, which keeps the rotated view direction
        // while forcing the zoom distance. LookAt then re-aims it at the pivot with gravity's
        // reverse as up, so no roll remains.
        camFreeMode.ActiveFlightCamera.transform.position = camFreeMode.ActiveCameraPivot.transform.position - camFreeMode.ActiveFlightCamera.transform.forward * CameraDistance;
        camFreeMode.ActiveFlightCamera.transform.LookAt(camFreeMode.ActiveCameraPivot.transform.position,
            -1 * FlightGlobals.getGeeForceAtPosition(camFreeMode.ActiveFlightCamera.transform.position).normalized);

    }


    public void FixedUpdate()
    {
        if(HighLogic.LoadedSceneIsFlight){


            // Free mode is entered only from outside cockpit views and only while it is off.
            // SetCameraParent rebuilds the pivot on every call, so the ManualControl test limits
            // it to one build.
            try{if (partHasUWCam && !camFreeMode.ManualControl && CameraManager.Instance.currentCameraMode != CameraManager.CameraMode.IVA && !(CameraManager.Instance.currentCameraMode == CameraManager.CameraMode.Internal))
                {
                // Splashed alone passes this test, but SetCameraParent repeats only the density
                // and altitude test. A splashed vessel at 1 m or more, or in air of 0.4 or less,
                // keeps the stock camera.
                if ((FlightGlobals.ActiveVessel.atmDensity > 0.4 && FlightGlobals.ActiveVessel.altitude < 1) || FlightGlobals.ActiveVessel.Splashed)
                   {
                    camFreeMode.SetCameraParent();
                   }
                }
            }
            catch{print("KerPlunk!: Problem Enabling Free Camera Mode");}

            // Entering IVA or Internal view with free mode on hands the camera back, and the
            // return skips the persistence step below for that physics step.
            try{if (partHasUWCam && camFreeMode.ManualControl && (CameraManager.Instance.currentCameraMode == CameraManager.CameraMode.IVA || partHasUWCam && camFreeMode.ManualControl && CameraManager.Instance.currentCameraMode == CameraManager.CameraMode.Internal))
                {
                    camFreeMode.RestoreCameraParent();
                    print("UWCam disabled!");
                    return;
                }
            }
            catch{print("KerPlunk!: Problem with Original Camera Restoration");}

            // Camera Persistance, override camera switch
            try{if (camFreeMode.ManualControl != this.cameraWasManual)
              {
                 this.cameraWasManual = camFreeMode.ManualControl;
              }
            }
            catch{print("KerPlunk!: Problem with Camera Persistance");}
        }
    }

    public void OnDestroy()
    {
        // The camera state is static, so the free camera is handed back when the flight ends.
        camFreeMode.RestoreCameraParent();
    }

    #region Original Camera Manipulation
    public static class camFreeMode
    {
        /// <summary>
        /// Parent of the stock camera, saved on the first attach and cleared on restore. The null
        /// check stops a later attach from saving the pivot as the parent.
        /// </summary>
        private static Transform _originalParentTransform;
        /// <summary>
        /// Degrees per unit of mouse axis. It is set on attach from the stock orbit sensitivity
        /// times CameraSpeedMulti, and stays 0 until then.
        /// </summary>
        public static float CameraSpeed = 0;
        public static float CameraSpeedMulti = 20f;
        private static bool _manualControl;
        public static FlightCamera ActiveFlightCamera;
        public static GameObject ActiveCameraPivot;
        public static bool ManualControl
        {
            get 
            {
                    return _manualControl;
            }
            set
            {
                // Turning manual control on without a captured camera leaves it off, so LateUpdate
                // never drives a null camera.
                if (value && ActiveFlightCamera == null)
                {
                    _manualControl = false;
                    return;
                }
                _manualControl = value;
            }
        }

        //Method for attach camera
        public static void SetCameraParent()
        {
            if (FlightGlobals.ActiveVessel.atmDensity > 0.4 && FlightGlobals.ActiveVessel.altitude < 1)
            {
            ActiveFlightCamera = FlightCamera.fetch;
            if (_originalParentTransform == null) _originalParentTransform = ActiveFlightCamera.transform.parent;

            //Destroy Old camera transform and create new one
            if (ActiveCameraPivot != null) UnityEngine.Object.Destroy(ActiveCameraPivot);
            // Each attach makes a new pivot at the vessel. RestoreCameraParent leaves the old
            // pivot in the scene, and the old pivot is destroyed just before this.
            ActiveCameraPivot = new GameObject("KtCamPivot");
            ActiveCameraPivot.transform.position = FlightGlobals.ActiveVessel.transform.position;

            //Set position, camera pointing and attach pivot
            ActiveFlightCamera.transform.position = FlightCamera.fetch.transform.position;
            // The pivot faces the camera and the camera faces the pivot, both with gravity's
            // reverse as up. Parenting then keeps the current view, and later pivot rotations
            // orbit the vessel.
            ActiveCameraPivot.transform.LookAt(ActiveFlightCamera.transform.position, -1 * FlightGlobals.getGeeForceAtPosition(ActiveFlightCamera.transform.position).normalized);
            ActiveFlightCamera.transform.LookAt(ActiveCameraPivot.transform.position, -1 * FlightGlobals.getGeeForceAtPosition(ActiveFlightCamera.transform.position).normalized);
            ActiveFlightCamera.transform.parent = ActiveCameraPivot.transform;

            CameraSpeed = ActiveFlightCamera.orbitSensitivity * CameraSpeedMulti;
            ManualControl = true;
            print("KerPlunk!: Free Camera Mode Enabled");
            }
        }

        //Method for dettach camera
        public static void RestoreCameraParent()
        {
            // The early return lets Update, FixedUpdate and OnDestroy all call this without
            // setting the camera's parent from an already cleared field.
            if (!ManualControl) return;
            FlightCamera.fetch.transform.parent = _originalParentTransform;
            _originalParentTransform = null;
            ManualControl = false;
            print("KerPlunk!: Free Camera Mode Disabled");
        }
    }
     #endregion
}
