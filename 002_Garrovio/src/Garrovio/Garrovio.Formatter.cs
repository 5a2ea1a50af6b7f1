using UnityEngine;

using System.IO;
using System.Text;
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
        
        public static T Load<T>(string name, string path) where T : IFormatter {
            
            var savedData = default(T);
            var filePath = ResolvedPath(name, path);
            
            if ( File.Exists(filePath) ) {
                
                var formatter = new BinaryFormatter();
                var stream = File.Open(filePath, FileMode.Open);
                
                savedData = (T)formatter.Deserialize(stream);
                stream.Close();
                
            }
            
            return savedData;
            
        }
        
        public static void Save<T>(this T data, string name, string path) where T : IFormatter {
            
            var filePath = ResolvedPath(name, path);
            var formatter = new BinaryFormatter();
            var stream = File.Create(filePath);
            
            formatter.Serialize(stream, data);
            stream.Close();
            
        }
        
        public static bool Has<T>(this T data, string name, string path) where T : IFormatter {
            
            var filePath = ResolvedPath(name, path);
            return File.Exists(filePath);
            
        }
        
        #region Private Methods
        
        private static string ResolvedPath(string name, string path) {
            
            var resolvedPath = string.Format("{0}/{1}/", Application.persistentDataPath, path);
            
            if ( !Directory.Exists(resolvedPath) ) {
                
                Directory.CreateDirectory(resolvedPath);
                
            }
            
            return resolvedPath + name + EXTENSION;
        }
        
        #endregion
        
        #region Encryption
        
        public static string EncryptData(string toEncrypt) {
            
            if ( !isEnabled ) {
                return toEncrypt;
            }
            
            var keyArray = Encoding.UTF8.GetBytes("ENCRYPTION_KEY_PLACEHOLDER_32CHR");
            var toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);
            var rDel = new RijndaelManaged();
            rDel.Key = keyArray;
            rDel.Mode = CipherMode.ECB;
            rDel.Padding = PaddingMode.PKCS7;
            var cTransform = rDel.CreateEncryptor();
            var resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return System.Convert.ToBase64String(resultArray, 0, resultArray.Length);
            
        }
        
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
