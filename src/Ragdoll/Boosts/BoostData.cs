/*
 * Holds the tunable boost numbers (antigravity gravity scale, shield stats, first-aid healing, jet
 * and amoeba settings) in a ScriptableObject, and keeps a binary copy under the persistent data
 * folder. InitializeData writes the given asset on the first run, when no save file exists yet,
 * and on later runs loads the file into a fresh instance. Every returned instance gets
 * HideAndDontSave, so callers work with a runtime copy rather than the project asset.
 */
using System.IO;
using UnityEngine;

namespace Ragdoll.Boosts
{
    [CreateAssetMenu()]
    internal class BoostData : ScriptableObject
    {
        /// <summary>
        /// Gravity scale given to bodies inside an antigravity zone.
        /// </summary>
        [SerializeField] internal float gravity;

        [Header("Shields")]
        [SerializeField] internal Basic BasicShield;

        [SerializeField] internal Lightning LightningShield;

        [SerializeField] internal Spines SpinesShield;

        [SerializeField] internal Mirror MirrorShield;

        [Header("First Aid")]
        [SerializeField] internal float firstAidHp = 25f;

        [Header("Antigravity boost")]
        [SerializeField] internal float antigravityWorkTime = 15f;

        [Header("Jet boost")]
        [SerializeField] internal float jetWorkTime = 15f;

        [Header("Ameba")]
        [SerializeField] internal float amebaHp = 50f;
        [SerializeField] internal float amebaSpeed = 250f;
        [SerializeField] internal float amebaWorkTime = 8f;
        [SerializeField] internal float amebaDamage = 90f;

        [System.Serializable]
        internal struct Basic
        {
            [SerializeField] internal float hp;
            [SerializeField] internal float absorb;
            [SerializeField] internal float workTime;
        }

        [System.Serializable]
        internal struct Lightning
        {
            [SerializeField] internal float hp;
            [SerializeField] internal float absorb;
            [SerializeField] internal float workTime;
            [SerializeField] internal float force;
            [SerializeField] internal float damage;
        }

        [System.Serializable]
        internal struct Mirror
        {
            [SerializeField] internal float hp;
            [SerializeField] internal float absorb;
            [SerializeField] internal float workTime;
            [SerializeField] internal float force;
            [SerializeField] internal float reflection;
        }

        [System.Serializable]
        internal struct Spines
        {
            [SerializeField] internal float hp;
            [SerializeField] internal float distance;
            [SerializeField] internal float absorb;
            [SerializeField] internal float workTime;
            [SerializeField] internal float damage;
        }
    }

    internal static class BoostDataHolder
    {
        private static class BoostPath
        {
            private static string fileName = "BData";

            internal static string GetPath()
            {
                // Points to Save/Data/ under the persistent data folder; the trailing slash lets
                // the file name be appended directly.
                return Application.persistentDataPath + "/Save/Data/";
            }
            internal static string GetFileName()
            {
                return fileName;
            }
        }

        internal static BoostData InitializeData(BoostData data)
        {
            // The asset passed in is used only when the save file is missing; once the file
            // exists, its contents win over Inspector values.
            if (File.Exists(BoostPath.GetPath() + BoostPath.GetFileName()) == false && data != null)
            {
                return data = BoostDataSaveLoad.Save(data);
            }

            return data = BoostDataSaveLoad.Load(data);
        }

        internal static BoostData SaveData(BoostData data)
        {
            return BoostDataSaveLoad.Save(data);
        }

        internal static BoostData LoadData(BoostData data)
        {
            return BoostDataSaveLoad.Load(data);
        }

        private static class BoostDataSaveLoad
        {
            internal static BoostData Save(BoostData data)
            {
                var saveFileName = BoostPath.GetFileName();

                float antigravityWorkTime = data.antigravityWorkTime;
                float gravity = data.gravity;
                float jetWorkTime = data.jetWorkTime;

                // Writes a clone, so the project asset is never renamed or flagged; the three
                // fields copied back onto the clone are the ones read before cloning.
                data = Object.Instantiate(data);
                data.name = saveFileName;

                data.antigravityWorkTime = antigravityWorkTime;
                data.gravity = gravity;
                data.jetWorkTime = jetWorkTime;

                LoadManager.SaveBinary(data, saveFileName, BoostPath.GetPath());

                // Flags are set after the write, so the file is saved from an instance that has no
                // hide flags yet.
                data.hideFlags = HideFlags.HideAndDontSave;

                return data;
            }

            internal static BoostData Load(BoostData data)
            {
                var saveFileName = BoostPath.GetFileName();

                // The argument is replaced, not read; a blank instance named after the save file
                // is handed to LoadManager.LoadBinary.
                data = ScriptableObject.CreateInstance<BoostData>();
                // DEFAULT
                data.name = saveFileName;
                // BINARY
                data = LoadManager.LoadBinary<BoostData>(data, saveFileName, BoostPath.GetPath());

                data.hideFlags = HideFlags.HideAndDontSave;

                return data;
            }
        }
    }
}
