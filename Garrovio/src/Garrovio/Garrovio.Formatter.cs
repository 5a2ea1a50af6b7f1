/*
 * Saves and loads objects constrained to IFormatter as binary files under Unity's persistent data
 * folder, and separately turns strings into Base64 Rijndael ciphertext and back. Load, Save and
 * Has all build their path through ResolvedPath, which also creates the folder, so even a lookup
 * can leave an empty directory behind. Load resolves types through the nested SavedTypes binder.
 * EncryptData and DecryptData share one key, mode and padding, and both return text unchanged
 * while isEnabled is false.
 */
using UnityEngine;

using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace Garrovio
{
    public static class Formatter
    {
        public const string EXTENSION = ".chufs";
        
        /// <summary>
        /// Enables encryption and decryption of text
        /// in EncryptData and DecryptData.
        /// </summary>
        public static bool isEnabled = true;
        
        /// <summary>
        /// Returns default(T), which is null for reference types, when the file is absent;
        /// otherwise the whole file is deserialized and cast, so a file holding another type throws
        /// InvalidCastException.
        /// </summary>
        public static T Load<T>(string name, string path) where T : IFormatter {
            
            var savedData = default(T);
            var filePath = ResolvedPath(name, path);
            
            if ( File.Exists(filePath) ) {
                
                var formatter = new BinaryFormatter { Binder = new SavedTypes() };
                var stream = File.Open(filePath, FileMode.Open);
                
                savedData = (T)formatter.Deserialize(stream);
                stream.Close();
                
            }
            
            return savedData;
            
        }
        
        /// <summary>
        /// File.Create truncates an existing file, so saving again under the same name and path
        /// replaces the old contents.
        /// </summary>
        public static void Save<T>(this T data, string name, string path) where T : IFormatter {
            
            var filePath = ResolvedPath(name, path);
            var formatter = new BinaryFormatter();
            var stream = File.Create(filePath);
            
            formatter.Serialize(stream, data);
            stream.Close();
            
        }
        
        /// <summary>
        /// The data argument is not read; only the existence of the resolved file is checked.
        /// </summary>
        public static bool Has<T>(this T data, string name, string path) where T : IFormatter {
            
            var filePath = ResolvedPath(name, path);
            return File.Exists(filePath);
            
        }
        
        #region Private Methods
        
        private static string ResolvedPath(string name, string path) {
            
            // For path "saves" and name "slot1" the result is
            // "<persistentDataPath>/saves/slot1.chufs".
            var resolvedPath = string.Format("{0}/{1}/", Application.persistentDataPath, path);
            
            if ( !Directory.Exists(resolvedPath) ) {
                
                Directory.CreateDirectory(resolvedPath);
                
            }
            
            return resolvedPath + name + EXTENSION;
        }
        
        /// <summary>
        /// A saved file may name only the game's own types and the plain values and lists they hold;
        /// any other type stops the load before it is built.
        /// </summary>
        private sealed class SavedTypes : SerializationBinder {
            
            public override System.Type BindToType(string assemblyName, string typeName) {
                
                // Type.GetType returns null for a name it cannot resolve, and IsSaved rejects
                // null, so an unknown type throws here instead of binding to nothing.
                var type = System.Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
                
                if ( !IsSaved(type) ) {
                    throw new SerializationException(string.Format("{0} is not a saved type", typeName));
                }
                
                return type;
            }
            
            private static bool IsSaved(System.Type type) {
                // The check recurses through generic arguments, so List<List<int>> passes, while
                // any dictionary fails, as do arrays of types from other assemblies.
                return type != null && (type.Assembly == typeof(Formatter).Assembly || type.IsPrimitive || type == typeof(string)
                    || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && type.GetGenericArguments().All(IsSaved));
            }
        }
        
        #endregion
        
        #region Encryption
        
        public static string EncryptData(string toEncrypt) {
            
            if ( !isEnabled ) {
                return toEncrypt;
            }
            
            // The key must encode to 16, 24 or 32 bytes, the sizes Rijndael accepts; setting Key
            // throws otherwise.
            var keyArray = Encoding.UTF8.GetBytes("ENCRYPTION_KEY_PLACEHOLDER_32CHR");
            var toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);
            var rDel = new RijndaelManaged();
            rDel.Key = keyArray;
            // ECB takes no IV, so none is stored with the output, and equal plaintexts give equal
            // Base64 strings.
            rDel.Mode = CipherMode.ECB;
            rDel.Padding = PaddingMode.PKCS7;
            var cTransform = rDel.CreateEncryptor();
            // PKCS7 always adds padding up to the 16-byte block: 5 bytes of text become 16 bytes
            // (24 Base64 characters), and 16 bytes become 32 (44 characters).
            var resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return System.Convert.ToBase64String(resultArray, 0, resultArray.Length);
            
        }
        
        /// <summary>
        /// Input that is not valid Base64 throws FormatException. While disabled, text encrypted
        /// earlier comes back still in Base64.
        /// </summary>
        public static string DecryptData(string toDecrypt) {
            
            if ( !isEnabled ) {
                return toDecrypt;
            }

            var keyArray = Encoding.UTF8.GetBytes("ENCRYPTION_KEY_PLACEHOLDER_32CHR");
            var toEncryptArray = System.Convert.FromBase64String(toDecrypt);
            var rDel = new RijndaelManaged();
            rDel.Key = keyArray;
            rDel.Mode = CipherMode.ECB;
            rDel.Padding = PaddingMode.PKCS7;
            var cTransform = rDel.CreateDecryptor();
            var resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return Encoding.UTF8.GetString(resultArray);
            
        }
        
        #endregion
    }
}
