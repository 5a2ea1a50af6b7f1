/*
 * Keeps build settings, a name, a build string and an encrypt flag, in a serializable data object
 * wrapped by a ScriptableObject, and syncs it with storage through Formatter under the Config
 * path. On enable or Create, a stored copy replaces the in-memory data, or, if none exists, the
 * current data is saved as the first copy.
 */
using UnityEngine;
using Garrovio.Data;

namespace Garrovio
{
    [System.Serializable]
    public class S88ConfigData : IFormatter
    {
        public const string PATH = "Config";

        /// <summary>
        /// Also serves as the storage name, so changing it changes which stored copy Has, Load and
        /// Save use.
        /// </summary>
        public string Name = "S88Config";
        public string Build;
        public bool Encrypt;
    }

    public class S88Config : ScriptableObject
    {
        [SerializeField]
        private S88ConfigData file;

        public string Name { get { return file.Name; }  }
        public string Build { get { return file.Build; }  }
        public bool Encrypt { get { return file.Encrypt; }  }

        void OnEnable ()
        {
            file = ResolveConfigFile(file);
        }

        public void Save ()
        {
            Formatter.Save<S88ConfigData>(file, file.Name, S88ConfigData.PATH);
        }

        public static S88Config Create ()
        {
            S88Config item;

            // Reuses an S88Config already loaded, or creates one; either way the data is resolved
            // against storage.
            if (FindObjectOfType<S88Config>() == null)
            {
                item = CreateInstance<S88Config>();
            }
            else 
            {
                item = FindObjectOfType<S88Config>();
            }

            item.file = ResolveConfigFile(item.file);

            return item;
        }

        /// <summary>
        /// A null config is replaced with defaults before storage is checked, so the name used for
        /// lookup is always set.
        /// </summary>
        private static S88ConfigData ResolveConfigFile (S88ConfigData config)
        {
            if (config == null)
            {
                config = new S88ConfigData();
            }

            if (Formatter.Has<S88ConfigData>(config, config.Name, S88ConfigData.PATH))
            {
                config = Formatter.Load<S88ConfigData>(config.Name, S88ConfigData.PATH);
            }
            else
            {
                Formatter.Save<S88ConfigData>(config, config.Name, S88ConfigData.PATH);
            }

            return config;
        }
    }
}
