/*
 * Base loader for a protobuf data blob that is cached on disk. Init picks a writable cache
 * directory and creates it. SaveDataToLocal can parse fresh server bytes and then writes them to
 * the cache file. LoadDataFromLocal parses the cache file if it exists, or else a bundled
 * Resources asset. Subclasses supply the file name through GetFileName and the decoding through
 * ParseGDSData, which is empty here, so this class only moves bytes and keeps no parsed data.
 * Failures are logged with Debug.Log and not thrown.
 */
using System;
using System.IO;
using UnityEngine;
using fortress;

namespace fortress
{
    public class GDS_Protobuf : SingletonCS<GDS_Protobuf>
    {
        /// <summary>
        /// Cache directory chosen by Init; both GetFilePath and the directory check build on it.
        /// </summary>
        protected string applicationTxtDir = string.Empty;
        protected readonly string FILE_SUFFIX = ".bytes";

        public GDS_Protobuf()
        {
            Init();
        }

        protected virtual void Init()
        {
            // On iOS and Android the cache lives in temporaryCachePath, and on other platforms in
            // a txt subfolder of persistentDataPath. If creating the directory fails, the error is
            // only logged, and a later save or load on that path logs its own failure.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                applicationTxtDir = Application.temporaryCachePath;
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                applicationTxtDir = Application.temporaryCachePath;
            }
            else
            {
                applicationTxtDir = Application.persistentDataPath + "/txt";
            }

            try
            {
                // 如果Txt缓存目录不存在则创建
                DirectoryInfo dir = new DirectoryInfo(applicationTxtDir);
                if (!dir.Exists)
                {
                    dir.Create();
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("Create applicationTxtDir directory failed! " + ex.Message);
            }
        }

        protected virtual string GetFileName()
        {
            return "proto_default";
        }

        protected string ResourceFilePath()
        {
            return "Data/" + GetFileName();
        }

        /// <summary>
        /// Example: when GetFileName returns "KnightSkillGDS", this gives applicationTxtDir +
        /// "/KnightSkillGDS.bytes". ResourceFilePath gives "Data/KnightSkillGDS", which
        /// Resources.Load takes without an extension.
        /// </summary>
        protected string GetFilePath()
        {
            return applicationTxtDir + "/" + GetFileName() + FILE_SUFFIX;
        }

        /// <summary>
        /// 把从服务器获取到的数据保存到本地
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="load2RAM"></param>
        /// <param name="bReload"></param>
        public void SaveDataToLocal(byte[] bytes, bool load2RAM, bool bReload)
        {
            // Null or empty input returns early, so neither the in-memory data nor the cached file
            // is touched.
            if (null == bytes || 0 == bytes.Length)
            {
                return;
            }

            // Parsing runs before the write, so the in-memory data is updated even if the file
            // write below fails.
            if (load2RAM)
            {
                ParseGDSData(bytes);
            }

            // FileMode.Create truncates any existing cache file, so the new bytes replace the old
            // file completely.
            try
            {
                // 写文件
                using (FileStream saveStream = new FileStream(GetFilePath(), FileMode.Create, FileAccess.Write))
                {
                    saveStream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("Write protoBuf GDS to file failed! " + ex.Message);
            }
        }

        public void LoadDataFromLocal()
        {
            //压缩文件字节流
            byte[] srcBytes = new byte[0];

            FileInfo file = new FileInfo(GetFilePath());
            // A cached file written by SaveDataToLocal takes priority. The bundled Resources asset
            // is used only when no cached file exists.
            if (!file.Exists)
            {
                //文件不存在，从Resources目录下加载
                TextAsset textAsset = Resources.Load(ResourceFilePath()) as TextAsset;
                // When the asset is missing, nothing is parsed, so whatever data the subclass
                // already holds stays as it was.
                if (null == textAsset)
                {
                    Debug.Log("Load protoBuf GDS resource failed! " + ResourceFilePath());
                    return;
                }
                ParseGDSData(textAsset.bytes);
            }
            else
            {
                //把文件转换为字节流
                try
                {
                    using (FileStream fsSource = new FileStream(GetFilePath(), FileMode.Open, FileAccess.Read))
                    {
                        // The whole file is read into one buffer sized from its length and then
                        // passed to ParseGDSData in a single call.
                        srcBytes = new byte[fsSource.Length];
                        fsSource.Read(srcBytes, 0, (int)fsSource.Length);
                    }

                    ParseGDSData(srcBytes);
                }
                catch (System.Exception ex)
                {
                    Debug.Log(ex.Message);
                }
            }
        }

        /// <summary>
        /// Checks only the cache file, not the bundled Resources asset.
        /// </summary>
        public bool IsGDSFileExist()
        {
            string filePath = GetFilePath();
            if (File.Exists(filePath))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Hook for subclasses. It receives the full blob from SaveDataToLocal (when load2RAM is
        /// true) and from LoadDataFromLocal.
        /// </summary>
        protected virtual void ParseGDSData(byte[] bytes)
        {

        }
    }
}
