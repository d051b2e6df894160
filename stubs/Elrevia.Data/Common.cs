// Stand-in for the outside data-provider framework (Elrevia.Data): exception, resources,
// connection-string base and the status check that providers use.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;

namespace Elrevia.Data.Common
{
	[Serializable]
	public class BdpException : Exception
	{
		public BdpException(string message) : base(message) { }
	}

	/// <summary>The framework's message texts, looked up by key; an unknown key comes back as itself.</summary>
	public static class BdpResources
	{
		static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
		{
			{ "CommandFailed", "Could not create a command on the connection" },
			{ "InvalidBdpType", "Invalid BdpType: {0}" },
			{ "SchemaCreate.ColumnNameCharacter", "A column name must begin with a letter" },
			{ "SchemaCreate.EmptyColumnName", "A column name cannot be empty" },
			{ "SchemaCreate.DataTypeNotFound", "Data type {0} not found" },
			{ "SchemaCreate.DB2ColumnChanges", "The data type of an existing column cannot be changed" },
			{ "SchemaCreate.EmptyObjectName", "An object name cannot be empty" },
		};

		public static string GetString(string key)
		{
			string text;
			return Texts.TryGetValue(key, out text) ? text : key;
		}
	}

	/// <summary>Category of a connection-string option as a designer shows it.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class LocalizableCategoryAttribute : CategoryAttribute
	{
		public LocalizableCategoryAttribute(string category) : base(category) { }
	}

	/// <summary>
	/// Connection options kept as strings; a missing option reads as null.
	/// </summary>
	[Serializable]
	public class BdpConnectionString
	{
		protected const string SDatabase = "Database";
		protected const string SUserName = "UserName";
		protected const string SPassword = "Password";
		protected const string SProviderKey = "Provider";
		protected const string SVendorClient = "VendorClient";

		public StringDictionary OptionsDictionary = new StringDictionary();

		public void SetProvider(string provider) { OptionsDictionary[SProviderKey] = provider; }

		public string Provider { get { return OptionsDictionary[SProviderKey]; } }

		public string DefaultVendorClient
		{
			get { return OptionsDictionary[SVendorClient]; }
			set { OptionsDictionary[SVendorClient] = value; }
		}

		public string Database
		{
			get { return OptionsDictionary[SDatabase]; }
			set { OptionsDictionary[SDatabase] = value; }
		}

		public string UserName
		{
			get { return OptionsDictionary[SUserName]; }
			set { OptionsDictionary[SUserName] = value; }
		}

		public string Password
		{
			get { return OptionsDictionary[SPassword]; }
			set { OptionsDictionary[SPassword] = value; }
		}
	}

	/// <summary>Turns a failed status into a BdpException carrying the driver's error text.</summary>
	public static class BdpErrorCode
	{
		delegate int ErrorSource(ref StringBuilder ErrorMessage);

		public static void BdpCheck(ISQLConnection conn, int status) { if (status != 0) Fail(conn.GetErrorMessage, status); }

		public static void BdpCheck(ISQLCommand command, int status) { if (status != 0) Fail(command.GetErrorMessage, status); }

		public static void BdpCheck(ISQLCursor cursor, int status) { if (status != 0) Fail(cursor.GetErrorMessage, status); }

		static void Fail(ErrorSource source, int status)
		{
			StringBuilder message = new StringBuilder();
			source(ref message);
			throw new BdpException(message.Length > 0 ? message.ToString() : "Driver error " + status);
		}
	}
}
