/*
 * Keeps pending Amazon payment records as files so they persist until verification ends. Each
 * AmazonPaymentRecorderItem is written with BinaryFormatter to a file named by its transactionId
 * under persistentDataPath/Amazon/payment/, a folder getInstance creates on first use. getRecords
 * reads every file in that folder back, with RecordBinder limiting deserialization to the record
 * type. delRecord removes a single file by transactionId.
 */
using System;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using UnityScript.Lang;

using fortress;
using Boo.Lang.Runtime;

// 支付记录
[Serializable]
public class AmazonPaymentRecorderItem
{
	// 交易号
	public string transactionId;
	// payout Id;
	public string payoutId;
	/// <summary>
	/// Amazon user id, set by AmazonPayment.VerifyPayment from its userId argument.
	/// </summary>
	public string amazonUserId;
	// 购买凭据
	public string token;
	// 价格的最小精度单位，比如1元，就是100
	public string cents;
	// 币种,比如美元就是USD
	public string currency;
	// product ID
	public string sku;

	/// <summary>
	/// Every field starts as an empty string, so items built with only a transactionId still
	/// serialize and post without nulls.
	/// </summary>
	public AmazonPaymentRecorderItem()
	{
		transactionId = string.Empty;
		payoutId = string.Empty;
		amazonUserId = string.Empty;
		token = string.Empty;
		cents = string.Empty;
		currency = string.Empty;
		sku = string.Empty;
	}
}

# pragma warning disable 168
# pragma warning disable 219
[Serializable]
public class AmazonPaymentRecorder
{

	[NonSerialized]
	private static AmazonPaymentRecorder recorder;
	// validate queue path
	private string path;

	public static AmazonPaymentRecorder getInstance()
	{
		if (recorder == null)
		{
			recorder = new AmazonPaymentRecorder();
			// The path ends with a slash; Path.Combine later joins a transactionId to it.
			recorder.path = Application.persistentDataPath + "/Amazon/payment/";
			if (!Directory.Exists(recorder.path))
			{
				Directory.CreateDirectory(recorder.path);
			}
			fortress.Global.Log("recorder.path:" + recorder.path);
		}
		return recorder;
	}

	public virtual void addRecord(AmazonPaymentRecorderItem item)
	{
		// The transactionId is the file name, so an existing file means this record is already
		// saved and the new copy is skipped.
		string filename = Path.Combine(path, item.transactionId);
		if (File.Exists(filename))
		{
			return;
		}
		FileStream stream = new FileStream(filename, FileMode.Create);
		BinaryFormatter bf = new BinaryFormatter();
		try
		{

			bf.Serialize(stream, item);
		}
		catch (Exception exp)
		{
			// Serialization errors are reported to the server instead of being thrown to the
			// caller.
			UnityNet.reportErrorToServer("CLIENT_ERROR", null, null, exp.ToString(),false);
		}
		finally
		{
			stream.Close();
		}
	}

	public virtual AmazonPaymentRecorderItem[] getRecords()
	{
		AmazonPaymentRecorderItem[] items = null;
		DirectoryInfo info = new DirectoryInfo(path);
		FileInfo[] files = info.GetFiles();
		// Returns null rather than an empty array when the folder has no files, and an entry is
		// null when its file could not be read.
		if (files.Length > 0)
		{
			items = new AmazonPaymentRecorderItem[files.Length];
			for (int i = 0; i < files.Length; i++)
			{
				// Passes the file name as the transactionId, since addRecord names each file after
				// it.
				items[i] = this.readRecord(files[i].Name);
			}
		}
		return items;
	}

	private AmazonPaymentRecorderItem readRecord(string transactionId)
	{
		AmazonPaymentRecorderItem item = null;
		string filename = Path.Combine(path, transactionId);
		FileStream stream = new FileStream(filename, FileMode.Open);
		try
		{
			BinaryFormatter bf = new BinaryFormatter();
			// With this binder any other type in the file throws, which the catch below reports,
			// leaving a null result.
			bf.Binder = new RecordBinder();
			object coerceTemp = bf.Deserialize(stream);
			if (!(coerceTemp is AmazonPaymentRecorderItem))
			{
				coerceTemp = RuntimeServices.Coerce(coerceTemp, typeof(AmazonPaymentRecorderItem));
			}
			item = ((AmazonPaymentRecorderItem)(coerceTemp));
		}
		catch (Exception exp)
		{
			UnityNet.reportErrorToServer("CLIENT_ERROR", null, null, exp.ToString(),false);
		}
		finally
		{
			stream.Close();
		}
		return item;
	}

	public virtual void delRecord(string transactionId)
	{
		string filename = Path.Combine(path, transactionId);
		if (File.Exists(filename))
		{
			// A missing file is ignored, so deleting the same id twice has no further effect.
			File.Delete(filename);
		}
	}

	// Only payment records may be read back from disk.
	private sealed class RecordBinder : SerializationBinder
	{
		/// <summary>
		/// Compares only the type's full name; the assembly name is not checked.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
			if (typeName == typeof(AmazonPaymentRecorderItem).FullName)
			{
				return typeof(AmazonPaymentRecorderItem);
			}
			throw new SerializationException("Unexpected type: " + typeName);
		}
	}
}
