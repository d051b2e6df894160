/*
 * Keeps a field's content in a blob stream that the dataset supplies. Each read or write asks
 * DataSet.CreateBlobStream for a read or write stream, uses it once and frees it in a finally
 * block, so no stream is held between calls. Assign and AssignTo choose a path by the other
 * object's kind: blob fields, string lists and IStreamPersist objects are copied through streams,
 * and anything else goes to the base field. Graphic and typed binary content can carry a small
 * header, which LoadFromStreamPersist writes and SaveToStreamPersist skips when it matches. The
 * modified flag is tied to the record that was active when it was set, and FreeBuffers closes the
 * blob through the dataset before clearing the flag.
 */
using System;
using System.ComponentModel;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.Variants;

namespace Elrevia.Vcl.Db
{
	/// <summary>
	/// Field for blob data types; the constructor starts it as ftBlob with GraphicHeader on.
	/// </summary>
	public class TBlobField
		: TField
	{
		/// <summary>
		/// Holds the active record index captured when Modified was last set to true; GetModified
		/// compares against it.
		/// </summary>
		internal int FModifiedRecord;
		internal bool FModified;
		internal bool FGraphicHeader;
		internal bool FTransliterate;
		
		internal TBlobType GetBlobType()
		{
			// BlobType and DataType share one storage value, and the cast keeps the numeric value.
			return (TBlobType)DataType;
		}
		
		internal bool GetModified()
		{
			// Modified is true only while the active record is the one that was current when the
			// flag was set.
			int num = default(int);
			
			do
			{
				num = 0;
				// Example: if the flag was set while record 3 was active, moving to record 5 makes
				// this return false, although FModified stays set.
				if (!FModified || FModifiedRecord != DataSet.ActiveRecord)
				{
					break;
				}

				num = 1;
			}
			while (false);

			return num != 0;
		}
		
		internal void LoadFromBlob(TBlobField Blob)
		{
			TStream tstream = default(TStream);
			
			do
			{
				// The source blob copies into this field's write stream through its own
				// SaveToStream, which reads from the source's dataset.
				tstream = DataSet.CreateBlobStream(this, TBlobStreamMode.bmWrite);
				
				try
				{
					Blob.SaveToStream(tstream);
				}
				finally
				{
					tstream.Free();
				}
			}
			while (false);
		}
		
		internal void LoadFromStrings(TStrings Strings)
		{
			TStream tstream = default(TStream);
			
			do
			{
				tstream = DataSet.CreateBlobStream(this, TBlobStreamMode.bmWrite);
				
				try
				{
					Strings.SaveToStream(tstream);
				}
				finally
				{
					tstream.Free();
				}
			}
			while (false);
		}
		
		internal unsafe void LoadFromStreamPersist(IStreamPersist StreamPersist)
		{
			TStream tstream = DataSet.CreateBlobStream(this, TBlobStreamMode.bmWrite);
			
			try
			{
				// Graphic and typed binary data get the header only when GraphicHeader is on.
				if (GraphicHeader && (DataType == TFieldType.ftGraphic || DataType == TFieldType.ftTypedBinary))
				{
					TGraphicHeader header;
					// A placeholder header is written first so its size can be filled in after the
					// content is known.
					header.Count = 1;
					header.HType = 256;
					header.Size = 0;
					byte[] bytes = Unit.GraphicHeaderToBytes(header);
					// The content begins right after this placeholder, at offset
					// sizeof(TGraphicHeader).
					tstream.Write(bytes, sizeof(TGraphicHeader));
					StreamPersist.SaveToStream(tstream);
					// Size counts only the bytes after the header, e.g. 1012 bytes written in all
					// with an 8-byte header gives 1004.
					header.Size = (int)(tstream.Position - sizeof(TGraphicHeader));
					// Rewinds to overwrite the placeholder with the real size.
					tstream.Position = 0;
					bytes = Unit.GraphicHeaderToBytes(header);
					// After this second write the stream sits just past the header, not at the
					// end; nothing more is written before it is freed.
					tstream.Write(bytes, sizeof(TGraphicHeader));
				}
				else
				{
					// Other field types, or GraphicHeader turned off, store the raw content with
					// no header.
					StreamPersist.SaveToStream(tstream);
				}
			}
			finally
			{
				tstream.Free();
			}
		}
		
		internal void SaveToStrings(TStrings Strings)
		{
			TStream tstream = default(TStream);
			
			do
			{
				tstream = DataSet.CreateBlobStream(this, TBlobStreamMode.bmRead);
				
				try
				{
					// Unlike SaveToStreamPersist, this path does not skip header bytes, so the
					// list loads everything in the blob.
					Strings.LoadFromStream(tstream);
				}
				finally
				{
					tstream.Free();
				}
			}
			while (false);
		}
		
		internal unsafe void SaveToStreamPersist(IStreamPersist StreamPersist)
		{
			TStream tstream = DataSet.CreateBlobStream(this, TBlobStreamMode.bmRead);
			
			try
			{
				int size = (int)tstream.Size;
				// This check runs for every field type, whatever GraphicHeader is set to; a blob
				// shorter than a header loads from position 0.
				if (size >= sizeof(TGraphicHeader))
				{
					byte[] bytes = new byte[sizeof(TGraphicHeader)];
					// Reading moves the stream past the header, so a matching header, for example
					// one with Size 1004 on a blob that is header size plus 1004 bytes, is left
					// skipped.
					tstream.Read(ref bytes, sizeof(TGraphicHeader));
					TGraphicHeader header = Unit.BytesToGraphicHeader(bytes);
					// Data without a matching header, or with a size disagreeing with the stream
					// length, is read from the start instead.
					if (header.Count != 1 || header.HType != 256 || header.Size != size - sizeof(TGraphicHeader))
					{
						tstream.Position = 0;
					}
				}

				StreamPersist.LoadFromStream(tstream);
			}
			finally
			{
				tstream.Free();
			}
		}
		
		internal void SetBlobType(TBlobType Value)
		{
			// Goes through SetFieldType, so a blob type outside the range it accepts is ignored
			// without an error.
			SetFieldType((TFieldType)Value);
		}
		
		internal void SetModified(bool Value)
		{
			// Setting false keeps the old record index, which GetModified ignores because it tests
			// the flag first.
			FModified = Value;
			if (FModified)
			{
				// Records which record was modified so GetModified can ignore the flag on other
				// records.
				FModifiedRecord = DataSet.ActiveRecord;
			}
		}
		
		internal bool SupportsStreamPersist(MarshalByRefObject Persistent, ref IStreamPersist StreamPersist)
		{
			int num = default(int);
			
			do
			{
				num = 0;
				// Null, or an object that does not implement IStreamPersist, returns false and
				// leaves StreamPersist unchanged.
				if (Persistent == null || !(Persistent is IStreamPersist))
				{
					break;
				}

				num = 1;
			}
			while (false);

			bool result = num != 0;
			
			if (result)
			{
				StreamPersist = Persistent as IStreamPersist;
			}
			
			return result;
		}

		protected internal override void AssignTo(MarshalByRefObject Dest)
		{
			IStreamPersist streamPersist = null;
			
			// String lists are tested first, so a list that also implements IStreamPersist gets
			// its text through SaveToStrings.
			if (Dest is TStrings)
			{
				SaveToStrings(Dest as TStrings);
			}
			else if (SupportsStreamPersist(Dest, ref streamPersist))
			{
				SaveToStreamPersist(streamPersist);
			}
			else
			{
				base.AssignTo(Dest);
			}
		}
		
		protected internal override void FreeBuffers()
		{
			if (FModified)
			{
				// Pending blob changes are released through the dataset before the flag is reset.
				DataSet.CloseBlob(this);
				FModified = false;
			}
		}
		
		protected internal override string GetAsString()
		{
			TStream tstream = DataSet.CreateBlobStream(this, TBlobStreamMode.bmRead);
			
			try
			{
				int size = (int)tstream.Size;
				// A negative size yields an empty buffer.
				byte[] bytes = new byte[size < 0 ? 0 : size];
				tstream.ReadBuffer(bytes, size);
				// No header bytes are skipped here, so for a graphic blob they are part of the
				// string.
				return Elrevia.Delphi.System.Unit.StringOf(bytes);
			}
			finally
			{
				tstream.Free();
			}
		}
		
		[return: Elrevia.Vcl.Variants.Variant]
		protected internal override object GetAsVariant()
		{
			// The variant is built from GetAsString, so it carries the whole blob content as text.
			return VariantConverter.Convert<string, object>(typeof(VariantHelper), GetAsString());
		}
		
		protected internal virtual int GetBlobSize()
		{
			TStream tstream = DataSet.CreateBlobStream(this, TBlobStreamMode.bmRead);
			
			try
			{
				// Opens a read stream only to ask for its length, which is cast down to int.
				return (int)tstream.Size;
			}
			finally
			{
				tstream.Free();
			}
		}
		
		protected internal override string GetClassDesc()
		{
			object[] args = new object[1];
			// FieldTypeNames is indexed by the numeric field type, and the name is wrapped in
			// parentheses by the format.
			args[0] = Unit.FieldTypeNames[(int)DataType];
			string result = Elrevia.Vcl.SysUtils.Unit.Format("(%s)", args);
			
			if (!IsNull)
			{
				// Fields holding data show their class description in upper case.
				result = Elrevia.Vcl.SysUtils.Unit.WideUpperCase(result);
			}
			
			return result;
		}
		
		protected internal override bool GetIsNull()
		{
			// While modified, nullness comes from the blob stream length, since the record buffer
			// may not reflect the edit yet.
			if (Modified)
			{
				TStream tstream = DataSet.CreateBlobStream(this, TBlobStreamMode.bmRead);
				
				try
				{
					return tstream.Size == 0;
				}
				finally
				{
					tstream.Free();
				}
			}
			
			return base.GetIsNull();
		}
		
		protected internal override void GetText(ref string Text, bool DisplayText)
		{
			// Calls the base TField GetAsString directly, bypassing this class's blob-reading
			// override, and ignores DisplayText.
			Text = base.GetAsString();
		}
		
		protected internal override void SetAsString(string Value)
		{
			TStream tstream = DataSet.CreateBlobStream(this, TBlobStreamMode.bmWrite);
			
			try
			{
				byte[] bytes = Elrevia.Delphi.System.Unit.BytesOf(Value);
				// A null result from BytesOf writes zero bytes, which leaves the blob empty.
				tstream.WriteBuffer(bytes, bytes != null ? bytes.Length : 0);
			}
			finally
			{
				tstream.Free();
			}
		}
		
		protected internal override void SetText(string Value)
		{
			// Blob text is read-only; setting it always raises an access error.
			throw AccessError("Text");
		}
		
		protected internal override void SetVarValue([Elrevia.Vcl.Variants.Variant] object Value)
		{
			// The variant is turned into a string first, so it is stored as that string's bytes
			// through SetAsString.
			SetAsString(VariantConverter.Convert<object, string>(typeof(VariantHelper), Value));
		}

		public TBlobField(Component AOwner)
			: base(AOwner)
		{
			// Sets the type with SetDataType directly, rather than through SetFieldType's range
			// check.
			SetDataType(TFieldType.ftBlob);
			FGraphicHeader = true;
		}
		
		public override void Assign(MarshalByRefObject Source)
		{
			IStreamPersist streamPersist = null;
			
			// Blob fields are tested before string lists and stream persist objects; a source that
			// matches none of these goes to the base Assign.
			if (Source is TBlobField)
			{
				LoadFromBlob(Source as TBlobField);
			}
			else if (Source is TStrings)
			{
				LoadFromStrings(Source as TStrings);
			}
			else if (SupportsStreamPersist(Source, ref streamPersist))
			{
				LoadFromStreamPersist(streamPersist);
			}
			else
			{
				base.Assign(Source);
			}
		}
		
		/// <summary>
		/// Opening a write stream and closing it without writing leaves the blob empty.
		/// </summary>
		public override void Clear()
		{
			TStream tstream = default(TStream);
			
			do
			{
				tstream = DataSet.CreateBlobStream(this, TBlobStreamMode.bmWrite);
				tstream.Free();
			}
			while (false);
		}
		
		public void LoadFromFile(string FileName)
		{
			TStream tstream = default(TStream);
			
			do
			{
				tstream = new TFileStream(FileName, 0);
				
				try
				{
					// The opened file is copied into the blob through LoadFromStream's write
					// stream.
					LoadFromStream(tstream);
				}
				finally
				{
					tstream.Free();
				}
			}
			while (false);
		}
		
		public void LoadFromStream(TStream Stream)
		{
			TStream tstream = default(TStream);
			
			do
			{
				tstream = DataSet.CreateBlobStream(this, TBlobStreamMode.bmWrite);
				
				try
				{
					tstream.CopyFrom(Stream, 0);
				}
				finally
				{
					tstream.Free();
				}
			}
			while (false);
		}
		
		public void SaveToFile(string FileName)
		{
			TStream tstream = default(TStream);
			
			do
			{
				tstream = new TFileStream(FileName, 65535);
				
				try
				{
					SaveToStream(tstream);
				}
				finally
				{
					tstream.Free();
				}
			}
			while (false);
		}
		
		public void SaveToStream(TStream Stream)
		{
			TStream tstream = default(TStream);
			
			do
			{
				tstream = DataSet.CreateBlobStream(this, TBlobStreamMode.bmRead);
				
				try
				{
					// Copies into the caller's stream, which the caller still owns; only the blob
					// read stream is freed here.
					Stream.CopyFrom(tstream, 0);
				}
				finally
				{
					tstream.Free();
				}
			}
			while (false);
		}
		
		public override void SetFieldType(TFieldType Value)
		{
			// Only field types from ftBlob up to but not including 32 are accepted; others are
			// ignored without error.
			if ((byte)Value >= (byte)TFieldType.ftBlob && (byte)Value < 32)
			{
				SetDataType(Value);
			}
		}

		[Browsable(false)]
		public int BlobSize
		{
			// Each read opens and frees a read stream, so the size is never cached.
			get { return GetBlobSize(); }
		}

		[Browsable(false)]
		public bool Modified
		{
			get { return GetModified(); }
			set { SetModified(value); }
		}

		[Browsable(false)]
		public string Value
		{
			get { return GetAsString(); }
			set { SetAsString(value); }
		}

		[Browsable(false)]
		public bool Transliterate
		{
			get { return FTransliterate; }
			set { FTransliterate = value; }
		}

		[Browsable(true)]
		[DefaultValue((short)15)]
		public TBlobType BlobType
		{
			get { return GetBlobType(); }
			set { SetBlobType(value); }
		}

		[Browsable(true)]
		[DefaultValue((short)(-1))]
		public bool GraphicHeader
		{
			get { return FGraphicHeader; }
			set { FGraphicHeader = value; }
		}

		[Browsable(true)]
		[DefaultValue(typeof(int), "0")]
		public new int Size
		{
			get { return base.Size; }
			set { base.Size = value; }
		}

		public class BlobFieldFactory : TField.TFieldClass
		{
			/// <summary>
			/// The single factory instance, created by the static constructor.
			/// </summary>
			public static BlobFieldFactory Instance5;

			public BlobFieldFactory()
			{
				FInstanceTypeHandle = typeof(TBlobField).TypeHandle;
				FClassParent = TField.TFieldClass.Instance;
			}

			static BlobFieldFactory()
			{
				Instance5 = new BlobFieldFactory();
			}
			
			public override object CreateComponent(Component AOwner)
			{
				// The new field starts as ftBlob with GraphicHeader on, as the TBlobField
				// constructor sets.
				return new TBlobField(AOwner);
			}
			
			public override bool IsBlob()
			{
				// Reports fields made by this factory as blob fields.
				return true;
			}
		}
	}
}
