/*
 * Saves an array of records to one file as DataContract XML and loads it back, keeping the last
 * records in Records and the last failure text in ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace Seal.Collection
{
	public class SerializeFile<T>
	{
		protected string FileName;

		public bool Enabled;

		public T[] Records { get; private set; }

		public string ErrorMessage { get; private set; }

		public SerializeFile(string filename)
		{
			FileName = filename;
		}

		public virtual bool Read()
		{
			bool success = false;
			try
			{
				using (FileStream stream = File.Open(FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					DataContractSerializer serializer = new DataContractSerializer(typeof(T[]));
					// On failure Records keeps its previous value and the method returns false.
					Records = (T[])serializer.ReadObject(stream);
					success = true;
				}
			}
			catch (Exception e)
			{
				success = false;
				ErrorMessage = e.Message;
			}
			return success;
		}

		public virtual bool Write(List<T> records)
		{
			bool success = false;
			// Records is set from the list before writing, so it holds these records even if
			// writing fails, and FileMode.Create empties any existing file first.
			Records = records.ToArray();
			try
			{
				using (FileStream stream = File.Open(FileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
				{
					DataContractSerializer serializer = new DataContractSerializer(typeof(T[]));
					serializer.WriteObject(stream, Records);
					success = true;
				}
			}
			catch (Exception e)
			{
				success = false;
				ErrorMessage = e.Message;
			}
			return success;
		}
	}
}
