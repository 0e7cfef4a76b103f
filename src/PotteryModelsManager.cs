/*
 * Stores a list of pottery shape records in an asset that can be created from the editor menu.
 * Each record is an array of ring vertex positions. The asset is loaded lazily from Resources on
 * first access and kept as a shared static instance.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "PotteryModelsManager", menuName = "Data/PotteryModelsManager")]

public class PotteryModelsManager : ScriptableObject
{
     private static PotteryModelsManager _instance;
     public static string ResourcePath = "PotteryModelsManager";

     public List< PotteryModelData> PotteryModels;

    [Serializable]
    public class PotteryModelData
    {
        public Vector3[] RingVertices;
    }

     public static PotteryModelsManager Instance
     {
          get
          {
               if (_instance == null) {
                    LoadInstance();
               }
               
               // A second check catches a failed load: callers still receive null after the
               // warning, and the next access tries to load again.
               if (_instance == null) {
                    Debug.LogWarning("Instance for " + ResourcePath + " is null");
               }

               return _instance;
          }
     }

     private static void LoadInstance()
     {
          _instance = Resources.Load<PotteryModelsManager>(ResourcePath);
     }
}
