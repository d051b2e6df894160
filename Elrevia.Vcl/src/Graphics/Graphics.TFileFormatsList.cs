/*
 * Keeps a list of file-format entries, each pairing a lowercase extension and a description with a
 * graphic class. It answers lookups by extension or class name, removes entries by class, and
 * builds file-dialog filter strings. Every search walks from the last index down, so a later entry
 * takes precedence over an earlier one with the same extension. A nested factory creates instances
 * on demand, and Dispose frees each stored entry once.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Consts;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.Graphics
{
	internal class TFileFormatsList : TList, IDisposable
	{
		[ComVisible(false)]
		[CLSCompliant(false)]
		protected internal class FileFormatsListFactory : TList.fj
		{
			public static FileFormatsListFactory Instance;

			public FileFormatsListFactory()
			{
				FInstanceTypeHandle = typeof(TFileFormatsList).TypeHandle;
				FClassParent = TList.fj.any;
			}

			/// <summary>
			/// Runs once, before Instance is first used; forcing the list's class constructor here
			/// means Unit's static setup has run before any list is created.
			/// </summary>
			static FileFormatsListFactory()
			{
				Instance = new FileFormatsListFactory();
				RuntimeHelpers.RunClassConstructor(typeof(TFileFormatsList).TypeHandle);
			}

			public override object CreateInstance()
			{
				return new TFileFormatsList();
			}
		}

		protected internal bool Disposed_;

		public TFileFormatsList()
		{
			// Order matters: searches run from the end, so bmp is checked first and wmf last, and
			// filter strings list formats in the reverse of this order.
			Add("wmf", Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SVMetafiles"), 0, TMetafile.MetafileClassHolder.MetafileClass);
			Add("emf", Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SVEnhMetafiles"), 0, TMetafile.MetafileClassHolder.MetafileClass);
			Add("ico", Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SVIcons"), 0, TIcon.IconClassHolder.IconClass);
			Add("tiff", Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SVBitmaps"), 0, TBitmap.BitmapClassHolder.BitmapClass);
			Add("tif", Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SVBitmaps"), 0, TBitmap.BitmapClassHolder.BitmapClass);
			Add("png", Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SVBitmaps"), 0, TBitmap.BitmapClassHolder.BitmapClass);
			Add("gif", Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SVBitmaps"), 0, TBitmap.BitmapClassHolder.BitmapClass);
			Add("jpeg", Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SVBitmaps"), 0, TBitmap.BitmapClassHolder.BitmapClass);
			Add("jpg", Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SVBitmaps"), 0, TBitmap.BitmapClassHolder.BitmapClass);
			Add("bmp", Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:SVBitmaps"), 0, TBitmap.BitmapClassHolder.BitmapClass);
		}

		public virtual void Dispose()
		{
			// A second call returns at once, so entries are never freed twice.
			if (Disposed_) return;
			int low = 0;
			int high = Count - 1;
			int i = low;
			if (high >= i)
			{
				do
				{
					TObjectHelper.Free(this[i]);
					i++;
				}
				while (i != high + 1);
			}

			Disposed_ = true;
		}
	
		public void Add([In] string Ext, [In] string Desc, int DescID, TGraphic.GraphicClass AClass)
		{
			TFileFormat fo = new TFileFormat();
			// Stored lowercased so FindExt, which lowercases its argument too, matches regardless
			// of case.
			fo.Extension = Elrevia.Vcl.SysUtils.Unit.LowerCase(Ext);
			fo.GraphicClass = AClass;
			fo.Description = Desc;
			fo.DescResID = DescID;
			Add(fo);
		}

		public TGraphic.GraphicClass FindExt(string Ext)
		{
			Ext = Elrevia.Vcl.SysUtils.Unit.LowerCase(Ext);
			int i = Count - 1;
			if (i >= 0)
			{
				do
				{
					TFileFormat fo = this[i] as TFileFormat;
					// A bgv result of 0 counts as a match; for example, "PNG" is lowercased to
					// "png" and returns the class registered for it.
					if (Elrevia.Delphi.System.Unit.bgv(fo.Extension, Ext) == 0) return fo.GraphicClass;
					i += -1;
				}
				while (i != -1);
			}

			return null;
		}

		public TGraphic.GraphicClass FindClassName([In] string Classname)
		{
			int fp = Count - 1;
			TGraphic.GraphicClass ReturnValue;
			if (fp >= 0)
			{
				do
				{
					ReturnValue = (this[fp] as TFileFormat).GraphicClass;
					// Returns the graphic class of the last-added entry whose class name matches,
					// or null if none matches.
					if (Elrevia.Delphi.System.Unit.bgv(TGraphic.ClassName(ReturnValue), Classname) == 0)
					{
						return ReturnValue;
					}

					fp -= 1;
				}
				while (fp != -1);
			}

			return null;
		}

		public void Remove(TGraphic.GraphicClass AClass)
		{
			int fp = Count - 1;
			if (fp >= 0)
			{
				do
				{
					// Walking backward keeps unvisited indices valid after Delete shifts later
					// items down; every entry whose class inherits from AClass is removed, so
					// passing a base class drops all its descendants.
					TFileFormat fo = this[fp] as TFileFormat;
					if (TGraphic.InheritsFrom(fo.GraphicClass, AClass))
					{
						fo.Free();
						Delete(fp);
					}

					fp -= 1;
				}
				while (fp != -1);
			}
		}

		public void BuildFilterStrings(TGraphic.GraphicClass AClass, ref string Descriptions, ref string Filters)
		{
			TFileFormat fo;
			int i, fs;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			System.Text.StringBuilder see = new System.Text.StringBuilder();
			fs = 0;
			i = Count - 1;
			if (i >= 0)
			{
				do
				{
					fo = this[i] as TFileFormat;
					if (TGraphic.InheritsFrom(fo.GraphicClass, AClass) && Elrevia.Delphi.System.Unit.bgv(fo.Extension, "") != 0)
					{
						if (fs != 0)
						{
							sb.Append('|');
							see.Append(';');
						}

						// %1:s reuses the extension; for description D and extension png this
						// appends "D (*.png)|*.png".
						sb.Append(Elrevia.Vcl.SysUtils.Unit.Format("%s (*.%s)|*.%1:s", new object[] { fo.Description, fo.Extension }));
						see.Append(Elrevia.Vcl.SysUtils.Unit.Format("*.%s", new object[] { fo.Extension }));
						fs += 1;
					}

					i -= 1;
				}
				while (i != -1);
			}

			if (fs > 1)
			{
				// Only with two or more matches is a combined pair prepended, such as "X
				// (*.bmp;*.jpg)|*.bmp;*.jpg|", where X is the sAllFilter text.
				sb.Insert(0, Elrevia.Vcl.SysUtils.Unit.Format("%s (%s)|%1:s|", new object[] { Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.Consts.Unit), "Elrevia.Vcl.Consts:sAllFilter"), see.ToString() }));
			}

			// With no matches, both outputs are empty; Filters holds only the semicolon-joined
			// patterns.
			Descriptions = sb.ToString();
			Filters = see.ToString();
		}

		static TFileFormatsList()
		{
			// Forces Unit's static initialization before this type is used.
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
	}
}
