/*
 * Reads connection strings and appSettings entries from the application's configuration file,
 * trying a per-machine key built by GetLocalOverrideKey before the shared key. Both public
 * connection-string methods go through one lookup helper, so they always agree on which entry
 * wins. Every lookup throws ArgumentException naming both keys it tried when neither exists.
 */
using System;
using System.Configuration;

namespace Zenlero
{
	/// <summary>
	/// Provides methods to locate configuration values from the App.Config/Web.Config file.
	/// </summary>
	public static class ConfigurationTools
	{
		/// <summary>
		/// Returns the connection string value from app.config with the specified key. Attempts to use a "local" key first:
		/// examines the Environment.MachineName property and uses that machine name for an override if available. That is,
		/// you can maintain a separate key in the .config file for each developer and assign unique connection strings to them.
		/// </summary>
		/// <exception cref="ArgumentException">If no key was found.</exception>
		public static string GetConnectionString(string key)
		{
			return GetConnectionStringSettings(key).ConnectionString;
		}

		/// <summary>
		/// Returns the connection string value from app.config with the specified key. Attempts to use a "local" key first:
		/// examines the Environment.MachineName property and uses that machine name for an override if available. That is,
		/// you can maintain a separate key in the .config file for each developer and assign unique connection strings to them.
		/// </summary>
		/// <exception cref="ArgumentException">If no key was found.</exception>
		public static string GetConnectionStringName(string key)
		{
			// Returns the Name of the entry that matched, so a caller can tell whether the
			// machine-specific entry or the shared entry was used.
			return GetConnectionStringSettings(key).Name;
		}

		private static ConnectionStringSettings GetConnectionStringSettings(string candidateKey)
		{
			var localKeyName = GetLocalOverrideKey(candidateKey);
			// The indexer gives null for a missing name, and that null is what sends the lookup on
			// to the shared key.
			var value = ConfigurationManager.ConnectionStrings[localKeyName];
			if (null != value)
			{
				return value;
			}
			else
			{
				var stdValue = ConfigurationManager.ConnectionStrings[candidateKey];
				if (null != stdValue)
				{
					return stdValue;
				}

				// Reached only when neither key exists. The message lists both names so a missing
				// override can be told apart from a missing shared entry.
				throw new ArgumentException(string.Format(
					"Couldn't find a connection string with the given key (tried \"{0}\" and \"{1}\")", localKeyName, candidateKey), "candidateKey");
			}
		}

		/// <summary>
		/// Returns the app setting value from app.config with the specified key. Attempts to use a "local" key first:
		/// examines the Environment.MachineName property and uses that machine name for an override if available. That is,
		/// you can maintain a separate key in the .config file for each developer and assign unique setting values to them.
		/// </summary>
		/// <exception cref="ArgumentException">If no key was found.</exception>
		public static string GetAppSetting(string key)
		{
			string localKeyName = GetLocalOverrideKey(key);
			string value = ConfigurationManager.AppSettings[localKeyName];
			// Only a missing key falls through to the shared setting. A key that is present with
			// an empty value is returned as it is and hides the shared setting.
			if (value != null)
			{
				return value;
			}
			else
			{
				string stdValue = ConfigurationManager.AppSettings[key];
				if (stdValue != null)
				{
					return stdValue;
				}

				throw new ArgumentException(string.Format(
					@"Couldn't find a setting with the given key (tried ""{0}"" and ""{1}"")", localKeyName, key), "key");
			}
		}

		/// <summary>
		/// Given a (candidate) configuration setting's key, generates a string "<key>_<MachineName>" that can be
		/// used in checking for a "local-override" key.
		/// </summary>
		/// <remarks>
		/// For example, with candidate key "Foo", and were called on a machine named "John", the return value will be "Foo_John", which
		/// the user can utilize to provide a "local" override to a setting that applies to all computers.
		/// </remarks>
		public static string GetLocalOverrideKey(string key)
		{
			// A null key formats as empty, giving just an underscore followed by the machine name.
			// The result is built afresh on each call.
			return string.Format("{0}_{1}", key, Environment.MachineName);
		}
	}
}
