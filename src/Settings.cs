using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ZX_AAA_Workshop
{
	/// <summary>
	/// The program's settings, kept as XAML in a file beside the exe.
	/// </summary>
	public class Settings
	{
		private readonly ObservableCollection<SnapshotDefinition> snapshotDefinitions = new ObservableCollection<SnapshotDefinition>();

		public string ImageFormat { get; set; }

		public bool IsManualFileName { get; set; }

		/// <summary>
		/// Get-only, so that XamlWriter writes its items and XamlReader adds them to it.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ObservableCollection<SnapshotDefinition> SnapshotDefinitions
		{
			get { return snapshotDefinitions; }
		}
	}
}
