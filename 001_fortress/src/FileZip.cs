/*
 * GZip-compresses a byte array and decompresses one, using SharpZipLib over in-memory streams.
 * Compressing also logs the result as Base64 with its length.
 */
using ICSharpCode.SharpZipLib.GZip;
using System.IO;
using System;
using UnityEngine;  
public class FileZip {

    public FileZip() { }
    public static byte[] ZipFile(byte[] inStream)
    {

        MemoryStream outms = new MemoryStream();
        GZipOutputStream stream = new GZipOutputStream(outms);
        byte[] buffer = inStream;
        stream.Write(buffer, 0, buffer.Length);
        // Closing the gzip stream writes the remaining compressed data into outms; ToArray still
        // works on the closed MemoryStream.
        stream.Close();
        byte[] outbuffer = outms.ToArray();
        Debug.Log(Convert.ToBase64String(outbuffer) + "  " + outbuffer.Length);
        return outbuffer;
    }

    public static byte[] UnZipStream(byte[] inStream)
    {
        byte[] outbuffer = null;
        try
        {
            GZipInputStream gzi = new GZipInputStream(new MemoryStream(inStream));
            MemoryStream re = new MemoryStream();
            int count = 0;
            byte[] data = new byte[4096];
            // Reads 4096-byte chunks until Read returns 0 at the end of the stream.
            while ((count = gzi.Read(data, 0, data.Length)) != 0)
            {
                re.Write(data, 0, count);
            }
            outbuffer = re.ToArray();
        }
        catch (System.Exception)
        {
            // Input that cannot be read as gzip is returned as an unchanged copy, so callers may
            // pass uncompressed data.
            MemoryStream re = new MemoryStream(inStream);
            outbuffer = re.ToArray();
        }
        return outbuffer;
    }
}
