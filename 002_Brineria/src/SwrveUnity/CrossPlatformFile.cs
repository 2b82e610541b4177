/*
 * Static file helpers over System.IO that delete, check for, read and write whole files as bytes
 * or text. Reads open the file with FileMode.Open, so a missing file throws. Writes use
 * FileMode.Create, which creates the file or truncates an existing one. In both Save methods only
 * the write call sits inside the try, so its exceptions are logged through Unity and swallowed.
 * Failures in opening the file, or in flushing it on dispose, still reach the caller.
 */
using System;
using System.IO;
using UnityEngine;

namespace SwrveUnity
{
    public static class CrossPlatformFile
    {
        public static void Delete(string path)
        {
            File.Delete(path);
        }

        public static bool Exists(string path)
        {
            return File.Exists(path);
        }

        public static byte[] ReadAllBytes(string path)
        {
            byte[] data = null;

            using (FileStream stream = new FileStream(path, FileMode.Open))
            {
                data = new byte[stream.Length];
                using (BinaryReader br = new BinaryReader(stream))
                {
                    br.Read(data, 0, (int)stream.Length);
                }
            }

            return data;
        }

        public static string LoadText(string path)
        {
            string data = null;
            
            using (FileStream stream = new FileStream(path, FileMode.Open))
            {
                // StreamReader defaults to UTF-8 and honours a byte-order mark, so BOM-marked
                // files in other Unicode encodings still decode.
                using (StreamReader sr = new StreamReader(stream))
                {        
                    data = sr.ReadToEnd();        
                }
            }

            return data;
        }

        public static void SaveBytes(string path, byte[] bytes)
        {
            using (FileStream stream = File.Open(path, FileMode.Create))
            {
                using (BinaryWriter bw = new BinaryWriter(stream))
                {
                    try
                    {
                        bw.Write(bytes);
                    }
                    catch (Exception ex)
                    {
                        UnityEngine.Debug.LogError(ex);
                    }
                }
            }

        }

        public static void SaveText(string path, string data)
        {
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                // StreamWriter defaults to UTF-8 without a byte-order mark.
                using (StreamWriter sw = new StreamWriter(stream))
                {                    
                    try{
                        sw.Write(data);
                    }catch (Exception ex){
                        UnityEngine.Debug.LogError(ex);
                    }
                }
            }

        }

    }

}
