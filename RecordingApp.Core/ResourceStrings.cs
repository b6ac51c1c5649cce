/*
 * The UI strings of Strings.resx by key, in the current UI culture; null for an unknown key.
 * XAML binds them as {Binding [Key], Source={x:Static core:Config.Resource}}.
 */
using System.Globalization;
using System.Resources;

namespace RecordingApp.Core
{
	public class ResourceStrings
	{
		private static readonly ResourceManager resourceManager = new ResourceManager("RecordingApp.Core.Strings", typeof(ResourceStrings).Assembly);

		public string this[string key]
		{
			get { return resourceManager.GetString(key, CultureInfo.CurrentUICulture); }
		}
	}
}
