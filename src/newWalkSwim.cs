/*
 * Lets an EVA kerbal below sea level either swim with adjustable buoyancy or walk on the sea
 * floor. FixedUpdate casts a short ray down to set uWCheck, and under water it copies togMode into
 * the vessel's Landed flag. Update reads uWCheck and the current buoyancy to add or remove the
 * empty enableUWWalk marker on the kerbal, then calls resolveWalkAction, which applies walking or
 * swimming physics according to that marker. The Shift and Control keys set buoyancy presets and
 * also store them in the setSwimBuoy slider, which resolveWalkAction reloads into the kerbal while
 * swimming.
 */
using System;
using System.Linq;
using UnityEngine;

[KSPAddon(KSPAddon.Startup.Flight, false)]

public class newWalkSwim : MonoBehaviour
{
   public bool doItOnce = true;
   public setSwimBuoy affectSwimbuoy;
   public KerbalEVA affectKerbal;
   /// <summary>
   /// True for walking and false for swimming; FixedUpdate turns it into the vessel's Landed flag
   /// below sea level. It starts true, so a submerged kerbal counts as landed until
   /// resolveWalkAction first runs.
   /// </summary>
   public bool togMode = true;
   /// <summary>
   /// Set in each physics step when the ray finds ground within 0.4 m below the kerbal.
   /// </summary>
   public bool uWCheck = false;
   public float floatMod = 0.0f;
   /// <summary>
   /// Buoyancy presets of the Shift and Control keys; slowUp is also the walk threshold.
   /// </summary>
   public float slowUp = 0.115f;
   public float fastUp = 0.32f;
   public float slowDwn = 0.08f;
   public float fastDwn = 0.035f;
   public float defaultRateMulti = 1;
   public float currRateMulti = 1.0f;

   [KSPField] 
   public float origEVAFloat = 0.5f;

   void Update()
   {
       if(HighLogic.LoadedSceneIsFlight)
       {

           //is a kerbal, toggle keys for up/down
           //Setup vessel for check if kerbal
           if (FlightGlobals.ActiveVessel.isEVA)
           {

                //define vessel active
                affectKerbal = FlightGlobals.ActiveVessel.GetComponentInChildren<KerbalEVA>();

                // Walking needs ground under the feet, buoyancy below 0.115 and a position below
                // sea level. Once walking, buoyancy is 0.001, which keeps this test true. After
                // Shift sets 0.115 or more, neither branch runs while ground is still below.
                if(uWCheck == true && affectKerbal.part.buoyancy < slowUp && FlightGlobals.ActiveVessel.altitude < 0)
                {
                    if(affectKerbal.GetComponent<enableUWWalk>() == null)
                    {
                        affectKerbal.gameObject.AddComponent<enableUWWalk>();
                    } 
                    resolveWalkAction();
                }
                else if(uWCheck == false && FlightGlobals.ActiveVessel.altitude <= -0.5)
                {
                    // Swimming starts only 0.5 m below the surface with no ground under the
                    // kerbal. The push uses this add-on's own transform, not the kerbal's.
                    affectKerbal.GetComponent<Rigidbody>().AddForceAtPosition(transform.forward * 0.5f, affectKerbal.transform.position);

                    if(affectKerbal.GetComponent<enableUWWalk>() != null)
                    {
                     UnityEngine.Object.Destroy(affectKerbal.GetComponent<enableUWWalk>());
                    }
                    resolveWalkAction();
                }

                // The presets below write the slider, so it is made here too when no swim made it.
                if (affectSwimbuoy == null) affectSwimbuoy = this.gameObject.AddComponent<setSwimBuoy>();

                // Shift cycles any value to 0.115, then 0.32, then back to 0.115. The exact float
                // compare holds because the same field was stored.
                if ((Input.GetKeyUp(KeyCode.LeftShift)) && FlightGlobals.ActiveVessel.altitude < 0 && affectKerbal.part.buoyancy != slowUp)
                {
                    affectKerbal.GetComponent<Rigidbody>().AddForceAtPosition(transform.forward * 0.5f, affectKerbal.transform.position);
                    affectKerbal.part.buoyancy = slowUp;
                    // Both the part and the slider are written because resolveWalkAction reloads
                    // the part's buoyancy from the slider on every swimming frame. Setting the
                    // part alone would be undone at once.
                    affectSwimbuoy.swimBuoySet = slowUp;
                    ScreenMessages.PostScreenMessage(new ScreenMessage("Up Slow " + affectKerbal.part.buoyancy, 4.0f, ScreenMessageStyle.UPPER_CENTER));

                }

                else if ((Input.GetKeyUp(KeyCode.LeftShift)) && FlightGlobals.ActiveVessel.altitude < 0 && affectKerbal.part.buoyancy == slowUp)
                {
                    affectKerbal.GetComponent<Rigidbody>().AddForceAtPosition(transform.forward * 0.5f, affectKerbal.transform.position);
                    affectKerbal.part.buoyancy = fastUp;
                    affectSwimbuoy.swimBuoySet = fastUp;
                    ScreenMessages.PostScreenMessage(new ScreenMessage("Up Fast " + affectKerbal.part.buoyancy, 4.0f, ScreenMessageStyle.UPPER_CENTER));
                }

                // Control works the same way downward: any value goes to 0.08, then 0.035, and
                // from 0.035 back to 0.08. It is tested apart from Shift, so both can apply in one
                // frame.
                if ((Input.GetKeyUp(KeyCode.LeftControl)) && FlightGlobals.ActiveVessel.altitude < 0 && affectKerbal.part.buoyancy != slowDwn)
                {
                    affectKerbal.GetComponent<Rigidbody>().AddForceAtPosition(-transform.forward * 0.5f, affectKerbal.transform.position);
                    affectKerbal.part.buoyancy = slowDwn;
                    affectSwimbuoy.swimBuoySet = slowDwn;
                    ScreenMessages.PostScreenMessage(new ScreenMessage("Down Slow " + affectKerbal.part.buoyancy, 4.0f, ScreenMessageStyle.UPPER_CENTER));
                }

                else if ((Input.GetKeyUp(KeyCode.LeftControl)) && FlightGlobals.ActiveVessel.altitude < 0 && affectKerbal.part.buoyancy == slowDwn)
                {
                   affectKerbal.GetComponent<Rigidbody>().AddForceAtPosition(-transform.forward * 0.5f, affectKerbal.transform.position);
                   affectKerbal.part.buoyancy = fastDwn;
                   affectSwimbuoy.swimBuoySet = fastDwn;
                   ScreenMessages.PostScreenMessage(new ScreenMessage("Down Fast " + affectKerbal.part.buoyancy, 4.0f, ScreenMessageStyle.UPPER_CENTER));
                }
           }
       }
    }  

   void FixedUpdate()
    {
        if(HighLogic.LoadedSceneIsFlight){
          //check if its underwater

          if(FlightGlobals.ActiveVessel.atmDensity > 0.98)
          {
                // check to see if topside & in water is this vessel a kerbal
                if (FlightGlobals.ActiveVessel.isEVA == true)
                {

                    // A 0.4 m ray straight down from the kerbal. The result is used by the next
                    // Update. The first step can come before any Update has found the kerbal.
                    if (affectKerbal == null) affectKerbal = FlightGlobals.ActiveVessel.GetComponentInChildren<KerbalEVA>();
                    if(Physics.Raycast(affectKerbal.transform.position, -affectKerbal.transform.up, 0.4f))
                    {
                        uWCheck = true;
                    }
                    else
                    {
                        uWCheck = false;
                    }

                    //do once check to restore effects from savegamefile
                    if(doItOnce == true)
                    {
                    affectKerbal = FlightGlobals.ActiveVessel.GetComponentInChildren<KerbalEVA>();
                    if(affectKerbal.GetComponent<enableUWWalk>() != null)
                    {
                        togMode = true;
                    }
                    doItOnce = false;
                    }

                      // Landed is written again in each physics step below sea level and follows
                      // the last mode that resolveWalkAction chose.
                      if (togMode == true && FlightGlobals.ActiveVessel.altitude < 0)
                      {
                            FlightGlobals.ActiveVessel.Landed = true;
                      }
                      else if (togMode == false && FlightGlobals.ActiveVessel.altitude < 0)
                      {
                            FlightGlobals.ActiveVessel.Landed = false;
                      }
              }

          }
        }
    }

    void resolveWalkAction()
    {
            // This repeats the density and EVA gate used in FixedUpdate, which Update does not
            // check. Calls from Update in thinner air do nothing.
            if(FlightGlobals.ActiveVessel.atmDensity > 0.98)
            {
            if (FlightGlobals.ActiveVessel.isEVA == true)
            {
                // The slider module sits on this add-on's object and is created once, here or
                // before the buoyancy keys in Update.
                if(this.gameObject.GetComponent<setSwimBuoy>() == null)
                {
                    this.gameObject.AddComponent<setSwimBuoy>();
                    affectSwimbuoy = this.gameObject.GetComponent<setSwimBuoy>();
                }

              // Swimming uses mass 0.5 and the slider's buoyancy. The 0.05 default is below
              // slowUp, so a kerbal that then finds ground within reach switches to walking.
              if (affectKerbal.GetComponent<enableUWWalk>() == null)
              {
                 FlightGlobals.ActiveVessel.Landed = false;
                 togMode = false;
                 affectKerbal.GetComponent<Rigidbody>().mass = 0.5f;
                 affectKerbal.part.buoyancy = affectSwimbuoy.swimBuoySet;
              }

              // Walking uses mass 1, buoyancy 0.001 and new stumble and recovery values. The swim
              // branch restores only mass, buoyancy and Landed, so the stumble values remain.
              if (affectKerbal.GetComponent<enableUWWalk>() != null)
              {
                 FlightGlobals.ActiveVessel.Landed = true;
                 togMode = true;

                 affectKerbal.stumbleThreshold = 8.0f;
                 affectKerbal.recoverThreshold = 0.1f;
                 affectKerbal.recoverTime = 0.01f;
                 affectKerbal.GetComponent<Rigidbody>().mass = 1f;
                 affectKerbal.part.buoyancy = 0.001f;
                 floatMod = 0f;
              }
             }
           }
    }
}

/// <summary>
/// Adjustable swim buoyancy, saved with the game and shown in flight as a slider from 0.01 to 0.1
/// in steps of 0.01. It is added to the add-on's own object, and the Shift and Control presets also
/// write its value.
/// </summary>
public class setSwimBuoy : PartModule
{
    [KSPField(isPersistant = true, guiActiveEditor = false, guiActive = true, guiName = "Float: ")]
    [UI_FloatRange(minValue = 0.01f, maxValue = 0.1f, stepIncrement = 0.01f)]
    public float swimBuoySet = 0.05f;
}

/// <summary>
/// Empty marker. Its presence on the kerbal's object is all that selects walking in
/// resolveWalkAction and FixedUpdate.
/// </summary>
public class enableUWWalk : MonoBehaviour {

}
