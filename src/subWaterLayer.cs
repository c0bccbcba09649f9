/*
 * Draws an underwater look around the active vessel while the main camera is below sea level.
 * Start loads two layer models from the game database and hides them, and the first physics step
 * reads a two-line options file that can switch off the fog or the models. Each physics step
 * measures the camera's height above the body radius and picks a band. Above water, both models
 * and the fog are off. Down to 550 m, the shallow layer shows with blue fog. Deeper, when the
 * vessel is also that deep, the deep layer shows with black fog.
 */
using System;
using UnityEngine;
using System.IO;

[KSPAddon(KSPAddon.Startup.Flight, false)]

public class subWaterLayer : MonoBehaviour
{

   /// <summary>
   /// Delays reading the options file to the first physics step.
   /// </summary>
   public bool doItOnce = true;
   public bool enableFog;
   public bool enableUWLayer;
   public GameObject subWaterModel;
   public GameObject deepWaterModel;
   /// <summary>
   /// Height added to the vessel altitude when placing the shallow layer. Nothing here changes it
   /// from 0.
   /// </summary>
   public float invWaterOffset = 0.0f;

   void Start()
   {
        enableFog = true;
        enableUWLayer = true;
            
        try
        {
            subWaterModel = GameDatabase.Instance.GetModel("KerPlunk/Parts/R4SubWaterLayer/model");
        }
        catch
        {
            Debug.Log("KerPlunk!: Problem locating SubWaterLayer!");
        }

        try
        {
            deepWaterModel = GameDatabase.Instance.GetModel("KerPlunk/Parts/R4DeepWaterLayer/model");
        }
        catch
        {
            Debug.Log("KerPlunk!: Problem locating DeepWaterLayer!");
        }

        if(subWaterModel != null && deepWaterModel != null)
        {
            subWaterModel.SetActive(false);
            deepWaterModel.SetActive(false);
        }
        else{Debug.Log("KerPlunk!: One of the underwater environment models are not loading!");} 
     }

   public void Update()
   {
   }

   public void FixedUpdate()
   {
       if (doItOnce == true)
         {
            doItOnce = false;
            loadCFG();
         }

        // Camera height is its distance to the body centre minus the body radius, so it is
        // negative below sea level whatever the vessel's own altitude.
        double cameraAltMSL = Vector3.Distance(Camera.main.transform.position, FlightGlobals.ActiveVessel.mainBody.position) - FlightGlobals.ActiveVessel.mainBody.Radius;
        Vector3d upVector = (FlightGlobals.ActiveVessel.rootPart.transform.position - FlightGlobals.ActiveVessel.mainBody.position).normalized;
        // Moving the root part by this amount along up puts the shallow layer at the surface. At a
        // vessel altitude of −20 and an invWaterOffset of 0, the offset is 20, which lifts the
        // layer 20 m to sea level.
        float subWaterOffset = ((float)FlightGlobals.ActiveVessel.altitude + invWaterOffset) * -1.0f;

        if (cameraAltMSL < 0 && cameraAltMSL > -550)
        {
            Vector3 upVectorOffset = (Vector3)(upVector * subWaterOffset);
            subWaterModel.transform.position = FlightGlobals.ActiveVessel.rootPart.transform.position + upVectorOffset;
            // Aiming at the body centre turns the model to face straight down.
            subWaterModel.transform.LookAt(FlightGlobals.ActiveVessel.mainBody.position);

            if (enableUWLayer == true)
            {
               subWaterModel.SetActive(true);
               deepWaterModel.SetActive(false);
            }

            if (enableFog == true)
            {
                RenderSettings.fog = true;
                RenderSettings.fogColor = new Color(0.0f, 0.1f, 0.25f, 0.75f);
                RenderSettings.fogDensity = 0.0003f;
                // Unity uses the fog density in ExponentialSquared mode; the start and end
                // distances apply only to Linear fog.
                RenderSettings.fogStartDistance = 300;
                RenderSettings.fogEndDistance = 2500;
                RenderSettings.fogMode = FogMode.ExponentialSquared;
                Camera.main.clearFlags = CameraClearFlags.Depth;
            }
        }
        else
        {
            //check to see if camera is above water
            if (cameraAltMSL >= 0)
            {
                subWaterModel.SetActive(false);
                deepWaterModel.SetActive(false);
                if (enableFog == true)
                {
                   RenderSettings.fog = false;
                   Camera.main.clearFlags = CameraClearFlags.Depth;
                }
            }

            //deep water fog
            if (cameraAltMSL <= -550 && FlightGlobals.ActiveVessel.altitude <= -550)
            {
                if (enableUWLayer == true)
                {
                   subWaterModel.SetActive(false);
                   deepWaterModel.SetActive(true);
                }

                deepWaterModel.transform.position = FlightGlobals.ActiveVessel.transform.position;
                if (enableFog == true)
                {
                    RenderSettings.fog = true;
                    RenderSettings.fogColor = Color.black;
                    RenderSettings.fogDensity = 0.005f;
                    RenderSettings.fogStartDistance = 300;
                    RenderSettings.fogEndDistance = 400;
                    RenderSettings.fogMode = FogMode.ExponentialSquared;
                    Camera.main.clearFlags = CameraClearFlags.Depth;
                }
            }
        }
    }

    public void loadCFG()
    {
        string fileName = "options.cfg";
        string pathName = "GameData/KerPlunk/Plugins/";
        bool loadOk = false;

        // The path is relative to the process working directory, not to the folder of this
        // assembly.
        string directoryPath = Path.Combine(Environment.CurrentDirectory, pathName);
        string filePath = Path.Combine(directoryPath, fileName);

        try
        {
            if (File.Exists(filePath))
            {
                // If the file is absent or cannot be checked, both options keep the true values
                // set in Start.
                loadOk = true;
            }
        }
        catch
        {
            Debug.Log("File Read Error: " + filePath);
        }

        if(loadOk == true)
        {
            TextReader tr = new StreamReader(filePath);
            print("attemptingload");
            string line = tr.ReadLine(); //Reads First Lines Of Text
            string line2 = tr.ReadLine(); //Reads Second Lines Of Text

            // Only an exact first line of UseFog=false turns the fog off. Any other text, or a
            // missing line read as null, leaves it on. The second line is tested the same way.
            if(line == "UseFog=false")
            {
                enableFog = false;
            }else{enableFog = true;}

            if(line2 == "UseUWLayer=false")
            {
                enableUWLayer = false;
            }else{enableUWLayer = true;}

            tr.Close();
        }
    }

}
