/*
 * Static helpers shared across the game: MD5 hex digests of files and strings, file writes that
 * create missing folders, XML save and load for any serializable type, Unity helpers that pick a
 * random enum value, set chosen position axes or toggle GameObjects, and text formatting for
 * Unix-second timestamps, durations and large counts. The methods keep no shared state, so they
 * can be called in any order.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;
namespace  Assets.Script.Common {
    public static class Utility {

        /// <summary>
        /// Returns null when the file is missing. Otherwise it returns the 16-byte hash as 32
        /// lowercase hex characters, two per byte through the "x2" format.
        /// </summary>
        public static string GetFileMd5(string path)
        {
            if (!System.IO.File.Exists (path)) {
                return null;
            }
            FileStream fileStream = new FileStream(path, FileMode.Open);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] sigBytes = md5.ComputeHash(fileStream);
            fileStream.Close();
            StringBuilder stringBuilder = new StringBuilder();
            foreach(byte b in sigBytes)
            {
                stringBuilder.Append(b.ToString("x2"));
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the string and joins them as lowercase hex, so the same text
        /// gives the same digest as a UTF-8 file holding it with no byte-order mark.
        /// </summary>
        public static string GetStringMd5(string str)
        {
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
            byte[] data = Encoding.UTF8.GetBytes(str);
            byte[] result = md5Hasher.ComputeHash(data);
            md5Hasher.Clear();
            return result.Aggregate(string.Empty, (current, t) => current + t.ToString("x2")).ToLower();
        }
        
        public static void WriteAllBytes(string path, byte[] bytes)
        {
            string dir = Path.GetDirectoryName(path);
            // A bare file name has an empty directory part, so it is written relative to the
            // working directory and no folder is created.
            if (string.IsNullOrEmpty(dir) == false && Directory.Exists(dir) == false)
            {
                Directory.CreateDirectory(dir);
            }
            File.WriteAllBytes(path, bytes);
        }

        public static void AppendTextToFile(string path, string contents, Encoding encoding)
        {
            string dir = Path.GetDirectoryName(path);
            // Directory.CreateDirectory does nothing for a folder that already exists, so no
            // existence check is needed here. File.AppendAllText creates the file if it is absent.
            if (string.IsNullOrEmpty(dir) == false)
            {
                Directory.CreateDirectory(dir);
            }
            File.AppendAllText(path, contents, encoding);
        }

        public static string ReadAllTextFromFile(string path)
        {
            // Null marks a missing file, while an existing empty file gives an empty string.
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public static void SaveData<T>(string path, T data)
        {
            StreamWriter writer = null;
            try
            {
                // Passing false overwrites any existing file. A serialization failure is
                // rethrown after the writer is closed, and the file may be left truncated.
                writer = new StreamWriter(path, false);
                XmlSerializer xmlSer = new XmlSerializer(typeof(T));
                xmlSer.Serialize(writer, data);
                writer.Close();
            }
            catch(Exception)
            {
                if (writer != null)
                    writer.Close();
                throw;
            }
        }

        public static T LoadData<T>(string path) where T : class
        {
            // A missing file gives null rather than an exception. Malformed XML makes Deserialize
            // throw after the finally block closes the stream, and a root of another type also
            // yields null through the as-cast.
            if(File.Exists(path) == false)
                return null;
            
            FileStream fs = null;
            try
            {
                XmlSerializer xmlSer = new XmlSerializer(typeof(T));
                fs = new FileStream(path, FileMode.Open);
                return xmlSer.Deserialize(fs) as T;
            }
            finally
            {
                if(fs != null)
                    fs.Close();
            }
        }

        public static T RandomEnum<T>()
        {
            var values = (T[])Enum.GetValues(typeof(T));
            // The int overload of Random.Range excludes its upper bound, so each index from 0 to
            // Length-1 is equally likely.
            return values[UnityEngine.Random.Range(0, values.Length)];
        }

        /// <summary>
        /// 设置位置
        /// </summary>
        public static void SetPosition(Transform targetTransform,string axis, bool isLocal, params float[] positions)
        {
            // Vector3 is a struct, so this is a copy that must be assigned back below. Each axis
            // character pairs with the value at the same index: axis "xz" with values (1, 3) sets
            // x=1 and z=3 and keeps y. Characters other than x, y and z are skipped.
            Vector3 tarPosition = isLocal ? targetTransform.localPosition : targetTransform.position;
            for (int i = 0; i != positions.Length; i++)
            {
                switch (axis[i])
                {
                    case 'x':
                        tarPosition.x = positions[i];
                        break;
                    case 'y':
                        tarPosition.y = positions[i];
                        break;
                    case 'z':
                        tarPosition.z = positions[i];
                        break;
                }
            }
            if (isLocal)
                targetTransform.localPosition = tarPosition;
            else
                targetTransform.position = tarPosition;
        }
        /// <summary>
        /// 带格式时间显示
        /// </summary>
        public static string DateTime(long ut, string format)
        {
            // The epoch has an unspecified DateTime kind and no local conversion is applied, so
            // the output shows UTC clock time.
            DateTime epoch = new DateTime(1970, 1, 1);
            DateTime date = epoch.AddSeconds(ut);
            return date.ToString(format);
        }

        /// <summary>
        /// 表形式5m14s
        /// </summary>
        public static string TimeformatStr(long ut)
        {
            // Worked cases: 314 gives "5m14s", 3600 gives "1h0m0s", 0 gives "0s", and 90061 gives
            // "1d1h1m". Seconds are dropped once the span reaches a day, and zero units are kept
            // after the first non-zero one.
            TimeSpan timeSpan=new TimeSpan(ut*TimeSpan.TicksPerSecond);
            string formatted = string.Empty;
            if (timeSpan.Days > 0)
            {
                formatted += timeSpan.Days + "d";
            }
            if (timeSpan.Days > 0 || timeSpan.Hours > 0)
            {
                formatted += timeSpan.Hours + "h";
            }
            if (timeSpan.Days > 0 || timeSpan.Hours > 0 || timeSpan.Minutes > 0)
            {
                formatted += timeSpan.Minutes + "m";
            }
            if (timeSpan.Days <= 0)
            {
                formatted += timeSpan.Seconds + "s";
            }

            return formatted;
        }
        /// <summary>
        /// 激活或关闭gameobject
        /// </summary>
        public static void ActiveGameObjects(params object[] gameObjectActivePairs)
        {
            // Arguments alternate GameObject and bool, for example (a, true, b, false). Here i is
            // the pair count, so an unpaired trailing argument is ignored.
            for (int i = gameObjectActivePairs.Length / 2, j = 0; j != i; j++)
                ((GameObject)gameObjectActivePairs[2 * j]).SetActive((bool)gameObjectActivePairs[2 * j + 1]);
        }
        /// <summary>
        /// 数字简化
        /// </summary>
        public static string NumberSimlify(long num)
        {
            string toStr;
            // Worked cases: 999 gives "999", 1500 gives "1.5k" and 2345678 gives "2.3m". F1
            // rounds, so 999999 gives "1000.0k". Negative numbers take this first branch and print
            // unchanged, and values from one trillion up all show "999b".
            if (num < 1000)
                toStr = num.ToString("G");
            else if (num < 1000000)
            {
                var thousands = num / 1000f;
                toStr = string.Format("{0:F1}k", thousands);
            }
            else if (num < 1000000000)
            {
                var millions = num / 1000000f;
                toStr = string.Format("{0:F1}m", millions);
            }
            else if (num < 1000000000000)
            {
                var billions = num / 1000000000f;
                toStr = string.Format("{0:F1}b", billions);
            }
            else
                toStr = "999b";

            return toStr;
        }
    }
}
