/*
 * Tests the library's ini files, string lists, component ownership and collection streaming.
 * TFruit is a collection item with two properties, and its nested FruitClass is the metaclass the
 * collections in the streaming test use to make their items. Join flattens a TStrings into one
 * "|"-separated string so that a whole list can be checked in a single assertion.
 */
using System;
using System.IO;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.IniFiles;
using Xunit;

namespace Tests.Vcl
{
	/// <summary>An item of the kind the library's collections hold, with two published properties.</summary>
	public class TFruit : TCollectionItem
	{
		public TFruit(TCollection Collection) : base(Collection) { }
		public string Name { get; set; } = "";
		public int Weight { get; set; }

		/// <summary>
		/// Copies both properties; the cast throws if Source is not a TFruit.
		/// TOwnedCollection.Assign in the streaming test goes through this.
		/// </summary>
		public override void Assign(MarshalByRefObject Source)
		{
			TFruit f = (TFruit)Source;
			Name = f.Name; Weight = f.Weight;
		}

		public class FruitClass : CollectionItemMetaClass
		{
			public static FruitClass Instance = new FruitClass();
			/// <summary>
			/// fruits.Add() in the streaming test is cast to TFruit, which relies on this type
			/// handle.
			/// </summary>
			public FruitClass() { FInstanceTypeHandle = typeof(TFruit).TypeHandle; FClassParent = aqh; }
		}
	}

	public class ClassesTests
	{
		static string Join(TStrings S)
		{
			string[] items = new string[S.Count];
			for (int i = 0; i < S.Count; i++) items[i] = S[i];
			return string.Join("|", items);
		}

		[Fact]
		public void IniFilesWriteReadAndListSectionsFromAFile()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
			TMemIniFile mem = new TMemIniFile(file);
			mem.WriteString("Server", "Host", "as400.local");
			mem.WriteInteger("Server", "Port", 8471);
			mem.WriteBool("Options", "Trace", true);
			// UpdateFile writes the in-memory sections to disk so that TIniFile can read them.
			mem.UpdateFile();
			TIniFile ini = new TIniFile(file);
			Assert.Equal(8471, ini.ReadInteger("Server", "Port", 0));
			Assert.True(ini.ReadBool("Options", "Trace", false));
			// A missing key gives back the default passed in.
			Assert.Equal("none", ini.ReadString("Server", "User", "none"));
			ini.DeleteKey("Server", "Host");
			ini.WriteString("Gamma", "New", "value");
			// This rereads the file, so TIniFile's key deletion and new section show up in it.
			TMemIniFile back = new TMemIniFile(file);
			TStringList list = new TStringList();
			back.ReadSections(list);
			// Sections keep their order of writing, with the new Gamma section last.
			Assert.Equal("Server|Options|Gamma", Join(list));
			back.ReadSectionValues("Server", list);
			// Host was deleted, so Port is the only value left in Server.
			Assert.Equal("Port=8471", Join(list));
			back.ReadSection("Gamma", list);
			Assert.Equal("New", Join(list));
			Assert.True(back.ValueExists("Gamma", "New"));

			// A binary value is written from the stream's position on, and reads back as those bytes alone.
			TMemoryStream bytes = new TMemoryStream();
			bytes.Write(new byte[] { 1, 2, 0xAB, 0xCD }, 4);
			bytes.Position = 2;
			back.WriteBinaryStream("Gamma", "Blob", bytes);
			// The value is stored as hex text, two digits per byte, so 0xAB and 0xCD read as ABCD.
			Assert.Equal("ABCD", back.ReadString("Gamma", "Blob", ""));
			TMemoryStream read = new TMemoryStream();
			Assert.Equal(2, back.ReadBinaryStream("Gamma", "Blob", read));
		}

		[Fact]
		public void StringListValuesNamesAndSorting()
		{
			TStringList s = new TStringList();
			s.Add("DATABASE=*"); s.Add("USER_NAME=qsecofr"); s.Add("plain");
			// The name matches case-insensitively and the whole entry is replaced, so it takes the
			// new name's case.
			s.set_Values("user_name", "bob");
			s.set_Values("PASSWORD", "secret");
			Assert.Equal("*", s.get_Values("database"));
			Assert.Equal("DATABASE=*|user_name=bob|plain|PASSWORD=secret", Join(s));
			// An entry without '=' has an empty name.
			Assert.Equal("", s.get_Names(2));
			Assert.Equal(3, s.IndexOfName("password"));
			// Setting an empty value removes the entry rather than keeping "USER_NAME=".
			s.set_Values("USER_NAME", "");
			Assert.Equal("DATABASE=*|plain|PASSWORD=secret", Join(s));

			TStringList z = new TStringList();
			z.CommaText = "pear,Apple,\"fig tree\",banana";
			// Sorting ignores case, so Apple comes before banana; the quoted item keeps its space.
			z.Sorted = true;
			Assert.Equal("Apple|banana|fig tree|pear", Join(z));
			z.Add("cherry");
			int at = 0;
			// Add placed cherry at its sorted index, and Find locates it there despite the
			// different case.
			Assert.True(z.Find("CHERRY", ref at));
			Assert.Equal(2, at);
			// The item with a space is quoted again when CommaText is written.
			Assert.Equal("Apple,banana,cherry,\"fig tree\",pear", z.CommaText);
		}

		[Fact]
		public void OwnedComponentIsFoundByNameAndLeavesItsOwnerWhenFreed()
		{
			TDataModule root = new TDataModule(null);
			root.set_Name("Root");
			TDataModule child = new TDataModule(root);
			child.set_Name("Child");
			Assert.Same(child, TComponentHelper.FindComponent(root, "CHILD"));
			// A name differing from an existing one only in case is rejected.
			Assert.Throws<EComponentError>(() => new TDataModule(root).set_Name("child"));
			child.Dispose();
			Assert.Null(TComponentHelper.FindComponent(root, "Child"));
			// The component whose naming failed is still owned by root and, with Child gone, is at
			// index 0.
			TDataModule last = (TDataModule)TComponentHelper.get_Components(root, 0);
			root.Dispose();
			// Freeing the owner marks the owned component as being destroyed.
			Assert.NotEqual((TComponentState)0, TComponentHelper.get_ComponentState(last) & TComponentState.csDestroying);
		}

		[Fact]
		public void ReaderReadsBackWhatWriterWroteForACollection()
		{
			TOwnedCollection fruits = new TOwnedCollection(null, TFruit.FruitClass.Instance);
			TFruit plum = (TFruit)fruits.Add(); plum.Name = "plum"; plum.Weight = 40;
			TFruit quince = (TFruit)fruits.Add(); quince.Name = "quince \u00e9"; quince.Weight = 70000;
			Assert.Equal(1, ((TFruit)fruits.FindItemID(1)).ID);
			TMemoryStream ms = new TMemoryStream();
			TWriter w = new TWriter(ms, 1024);
			w.WriteCollection(fruits);
			w.Free();
			ms.Position = 0;
			TOwnedCollection back = new TOwnedCollection(null, TFruit.FruitClass.Instance);
			TReader r = new TReader(ms, 1024);
			// This consumes the leading value marker so that ReadCollection starts at the items.
			r.ReadValue();
			r.ReadCollection(back);
			r.Free();
			Assert.Equal(2, back.Count);
			// The non-ASCII character and a weight beyond 16 bits both survive the round trip.
			Assert.Equal("plum:40 quince \u00e9:70000", ((TFruit)back[0]).Name + ":" + ((TFruit)back[0]).Weight + " " + ((TFruit)back[1]).Name + ":" + ((TFruit)back[1]).Weight);
			// The reader stops at the exact end of what the writer produced.
			Assert.Equal(ms.Size, ms.Position);
			TOwnedCollection copy = new TOwnedCollection(null, TFruit.FruitClass.Instance);
			copy.Assign(back);
			Assert.Equal("quince \u00e9", ((TFruit)copy[1]).Name);
			// Assign copies the items into new objects through TFruit.Assign rather than sharing
			// them.
			Assert.NotSame(back[1], copy[1]);
		}
	}
}
