/*
 * Captures screenshots of running emulator windows, previews them in a list and saves them as
 * image files. Settings, including the list of snapshot definitions, are read from a XAML config
 * file beside the assembly, or from embedded defaults, and written back after edits.
 * RefreshSnapshots pairs each definition with running processes of its name, finds a window whose
 * client size matches the definition, captures the defined rectangle and replaces the list's
 * items. Saving recaptures, then writes each snapshot under a numbered or user-chosen file name.
 * Dragging the finder over another window fills NewEmulatorParameters, which OnAddComplete adds to
 * the settings and saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ZX_AAA_Workshop.Properties;
using Int32Rect=System.Windows.Int32Rect;
using Size=System.Drawing.Size;
using System.Windows.Interop;

namespace ZX_AAA_Workshop
{
	public partial class Window1 : INotifyPropertyChanged
	{
		public static readonly string AppVersion = Assembly.GetExecutingAssembly().GetName().Version._n(version => String.Format("{0}.{1}",version.Major, version.Minor)); 
		private Settings settings;
		/// <summary>
		/// Backing field for NewEmulatorParameters: null unless an emulator definition is being
		/// added. While set, RefreshSnapshots previews it alongside the saved definitions.
		/// </summary>
		private SnapshotDefinition _NewEmulatorParameters;

		public Window1()
		{
			// Settings are assigned before InitializeComponent so anything reading Settings or
			// SnapshotDefinitions during setup finds a value. A missing or unreadable config file
			// falls back to the embedded defaults.
			settings = LoadSettings() ?? GetDefaultSettings();
			InitializeComponent();
			// WPF throws if ItemsSource is set while Items still holds entries, so any items
			// declared in markup are cleared before RefreshSnapshots assigns ItemsSource.
			Snapshots.Items.Clear();
			SavePath.Text = Environment.CurrentDirectory;
			RefreshSnapshots();
		}

		public Settings Settings
		{
			get { return settings; }
		}

		/// <summary>
		/// Returns null both when the file is absent and when reading or parsing fails; failures
		/// are only traced, and the caller then uses the defaults.
		/// </summary>
		private static Settings LoadSettings()
		{
			try
			{
				var path = GetSettingsPath();
				if (File.Exists(path))
				{
					var xamlString = File.ReadAllText(path);
					return (Settings) XamlReader.Parse(xamlString);
				}
			}
			catch (Exception x)
			{
				Trace.WriteLine(x);
			}
			return null;
		}

		/// <summary>
		/// Errors are traced and swallowed, so a failed write leaves the file unchanged with no
		/// message to the user.
		/// </summary>
		private static void SaveSettings(Settings settings)
		{
			try
			{
				var path = GetSettingsPath();
				var xamlString = XamlHlp.SaveToXamlText(settings);
				File.WriteAllText(path, xamlString);
			}
			catch (Exception x)
			{
				Trace.WriteLine(x);
			}
		}

		/// <summary>
		/// Swaps the assembly's extension, so C:\App\Workshop.exe maps to C:\App\Workshop.config.
		/// </summary>
		private static string GetSettingsPath()
		{
			var filePath = Assembly.GetExecutingAssembly().Location;
			return Path.ChangeExtension(filePath, "config");
		}

		private static Settings GetDefaultSettings()
		{
			return (Settings) XamlReader.Parse(Properties.Resources.DefaultSettings);
		}

		private static readonly Int32Rect MinWindowRect = new Int32Rect(0,0,256,192);
		
		/// <summary>
		/// On any exception the error is shown and an empty array is returned, with ItemsSource and
		/// the old bitmaps left untouched.
		/// </summary>
		private Snapshot[] RefreshSnapshots()
		{
			try
			{
				// The unsaved definition is appended so the window chosen with the finder shows up
				// before it is added; the Where drops it when it is null.
				var snapshotDefinitions = SnapshotDefinitions.Concat(new[]{NewEmulatorParameters}).Where(def=>def != null);
				var snapshots = MakeSnapshots(WithBorder.IsChecked ?? false, snapshotDefinitions);
				// The view shows copies (WpfBitmapSource), so the replaced captures' bitmaps are released.
				foreach (var oldSnapshot in Snapshots.ItemsSource as Snapshot[] ?? Array<Snapshot>.Empty)
					oldSnapshot.Bitmap.Dispose();
				Snapshots.ItemsSource = snapshots;
				return snapshots;
			}
			catch (Exception exc)
			{
				OnError(exc);
				return Array<Snapshot>.Empty;
			}
		}

		private void OnError(Exception exc)
		{
			Trace.WriteLine(exc);
			MessageBox.Show(exc.ToString(), "ZX AAA Workshop");
		}

		private void FindEmulatorButton_Click(object sender, RoutedEventArgs e)
		{
			RefreshSnapshots();
		}

		/// <summary>
		/// Captures afresh so the saved images match the current screen. A failure on one snapshot
		/// is reported and the loop moves on to the next.
		/// </summary>
		private void SnapshotButton_Click(object sender, RoutedEventArgs e)
		{
			var snapshots = RefreshSnapshots();
			foreach (var snapshot in snapshots)
				try
				{
					// An unset format defaults to png. A name that matches no ImageFormat property
					// makes GetImageFormat throw, and the catch below reports it.
					var imageFormatString = settings.ImageFormat ?? "png";
					var imageFormat = GetImageFormat(imageFormatString);
					var imageFileExtension = GetImageFileExtension(imageFormat);

					// FindSavePath picks the next unused numbered name in the chosen folder, which
					// becomes the default when the user is asked.
					var savePath = FindSavePath(SavePath.Text, String.Format("{0}.{1}", snapshot.FileName, imageFileExtension));
					FileHlp.EnsureDirectory(Path.GetDirectoryName(savePath));
					if (Settings.IsManualFileName)
					{
						// Cancelling the dialog skips only this snapshot. The format is then taken
						// from the chosen extension: "shot.jpeg" gives Jpeg, while an extension
						// matching no format name, such as ".jpg", falls back to Png.
						savePath = ChooseFileName(savePath, imageFormatString);
						if (savePath == null)
							continue;
						SavePath.Text = Path.GetDirectoryName(savePath);
						imageFormat = ImageFormats.Select(_imageFormatString => GetImageFormat(_imageFormatString)).FirstOrDefault(_imageFormat => savePath.ToLowerInvariant().EndsWith(GetImageFileExtension(_imageFormat))) ?? ImageFormat.Png;
					}
					snapshot.Bitmap.Save(savePath, imageFormat);
				}
				catch (Exception exc)
				{
					OnError(exc);
				}
		}

		/// <summary>
		/// The filter lists one entry per ImageFormats item in order, then an all-files entry.
		/// FilterIndex is one-based, so IndexOf plus one selects the current format, and an unknown
		/// format gives 0. Returns null unless the dialog ends with OK.
		/// </summary>
		private string ChooseFileName(string savePath, string imageFormatString)
		{
			using (var saveFileDialog = new System.Windows.Forms.SaveFileDialog{
				FileName = Path.GetFileNameWithoutExtension(savePath),
				Filter = ImageFormats
					.Select(format => {
					                 	var imageFormat = GetImageFormat(format);
					                 	var extension = GetImageFileExtension(imageFormat);
					                 	return String.Format("{1} файл (*.{0})|*.{0}", extension, imageFormat.ToString().ToUpperInvariant())
					                 	       	;
					                 })
					.Concat(new[]{"Все файлы (*.*)|*.*"})
					.JoinToString("|"),
				FilterIndex = Array.IndexOf(ImageFormats, imageFormatString)+1,
				AddExtension = true,
				AutoUpgradeEnabled = true,
				OverwritePrompt = true,
				SupportMultiDottedExtensions = true,
				ValidateNames = true,
				Title = "Задай имя файла"
			})
			{
				if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return null;
				return saveFileDialog.FileName;
			}
		}

		/// <summary>
		/// Looks up ImageFormat's public static properties by case-insensitive name, so "PNG" and
		/// "png" both give ImageFormat.Png. First throws when no property matches.
		/// </summary>
		private static ImageFormat GetImageFormat(string imageFormatString)
		{
			var imageFormats = typeof(ImageFormat).GetProperties(BindingFlags.Static | BindingFlags.Public);
            var imageFormatProperty = imageFormats.First(p => p.Name.ToLowerInvariant() == imageFormatString.ToLowerInvariant());
			return (ImageFormat)imageFormatProperty.GetValue(null, Array<object>.Empty);
		}

		/// <summary>
		/// For the built-in formats ToString returns the format's name, so Png gives "png" and Jpeg
		/// gives "jpeg". These strings double as file extensions.
		/// </summary>
		private static string GetImageFileExtension(ImageFormat imageFormat)
		{
			return imageFormat.ToString().ToLowerInvariant();
		}

		/// <summary>
		/// A new array on every read. Its order sets the dialog filter order and the FilterIndex
		/// computed in ChooseFileName.
		/// </summary>
		public string[] ImageFormats
		{
			get { return new []{"png", "gif", "bmp", "tiff", "jpeg"}; }
		}

		/// <summary>
		/// Definitions without a process name are dropped. The rest are grouped by lowercased name,
		/// so every running process of that name is paired with all of its definitions. The result
		/// has at most one snapshot per process; captures that throw are traced and left out, as
		/// are those for which MakeSnapshot returns null.
		/// </summary>
		private static Snapshot[] MakeSnapshots(bool withBorder, IEnumerable<SnapshotDefinition> snapshotDefinitions)
		{
			var processAndDefinitions =
				snapshotDefinitions
					.Where(definition => !definition.ProcessName.IsNullOrEmpty())
					.GroupBy(definition => definition.ProcessName.ToLowerInvariant())
					.SelectMany(group =>
					            Process.GetProcessesByName(group.Key)
					            	.Select(process => new {Process = process, Definitions = group.ToArray()})
						);
			return
				processAndDefinitions.Select(processWithDefinitions =>
				{
					var process = processWithDefinitions.Process;
					try
					{
						return MakeSnapshot(process, processWithDefinitions.Definitions, withBorder);
					}
					catch (Exception exc)
					{
						Trace.Write(exc);
						return null;
					}
				}).Where(snapshot => snapshot != null).ToArray();
		}
		
		/// <summary>
		/// Falls back to the process's main window when no window size matches. In that case the
		/// first definition is used, Comment lists the expected sizes such as "320x240 или
		/// 640x480", and null is returned if the client area is under 256x192.
		/// </summary>
		private static Snapshot MakeSnapshot(Process process, SnapshotDefinition[] snapshotDefinitions, bool withBorder)
		{
			var snapshot = new Snapshot{
				ProcessName = process.ProcessName,
			};
			IntPtr foundWindow;
			Int32Rect foundRect;
			SnapshotDefinition foundSnapshotDefinition;
			string mainWindowTitle;
			FindWindowForSnapshot(process, snapshotDefinitions, withBorder, out foundWindow, out foundRect, out foundSnapshotDefinition, out mainWindowTitle);
			if (foundWindow == IntPtr.Zero)
			{
				foundWindow = process.MainWindowHandle;
				foundRect = ScreenShotHlp.GetClientRect(foundWindow);
				foundSnapshotDefinition = snapshotDefinitions[0];
				mainWindowTitle = process.MainWindowTitle;
				snapshot.Comment = String.Format("Не найдено окно подходящего размера ({0}). Попробуй выбрать другой режим окна.",
				                                 snapshotDefinitions.Select(def => String.Format("{1}x{2}", def.WindowClassName, def.WindowRect.Width, def.WindowRect.Height).Trim())
				                                 	.JoinToString(" или "));
				if (foundRect.Width < MinWindowRect.Width || foundRect.Height < MinWindowRect.Height) return null;
			}
			var bitmap = ScreenShotHlp.CaptureWindow(foundWindow, foundRect);
			snapshot.Bitmap = bitmap;
			snapshot.WpfBitmapSource = ScreenShotHlp.ToBitmapSource(bitmap);
			snapshot.Definition = foundSnapshotDefinition;
			snapshot.WindowTitle = mainWindowTitle;
			var foundFileName = FindFileName(mainWindowTitle, foundSnapshotDefinition.WindowTitleFormat);
            // The file name comes from the "filename" field of the window title, with its
            // extension removed; if there is no such field it comes from the process name. It is
            // then made valid and lowercased.
            snapshot.FileName = FileHlp.MakeValidFileName(foundFileName != null ? Path.GetFileNameWithoutExtension(foundFileName) : snapshot.ProcessName).ToLowerInvariant();
			return snapshot;
		}

		/// <summary>
		/// The window query is lazy and runs inside Join, which pairs windows and definitions by
		/// exact client size. The first pair wins, in window order and then definition order. When
		/// nothing matches, every out value stays zero or null.
		/// </summary>
		private static void FindWindowForSnapshot(Process process, SnapshotDefinition[] snapshotDefinitions, bool withBorder, out IntPtr foundWindow, out Int32Rect foundRect, out SnapshotDefinition foundSnapshotDefinition, out string mainWindowTitle)
		{
			foundWindow = IntPtr.Zero;
			foundRect = new Int32Rect();
			foundSnapshotDefinition = null;
			mainWindowTitle = null;
			var windows = ScreenShotHlp.FindProcessWindows(process);
			var windowsInfo =
				from window in windows
				select new {
				           	Window = window,
				           	Rect = ScreenShotHlp.GetClientRect(window),
				           	Title = ScreenShotHlp.GetWindowText(window),
				};
			var joinedRects =
				windowsInfo
					.Join(
					snapshotDefinitions,
					windowInfo => windowInfo.Rect.Size(),
					snapshotDefinition => snapshotDefinition.WindowSize,
					(windowInfo, snapshotDefinition) => new {
					                                        	windowInfo,
					                                        	snapshotDefinition,
					                                        });
			var joined = joinedRects.FirstOrDefault();
			if (joined != null)
			{
				var windowInfo = joined.windowInfo;
				var snapshotDefinition = joined.snapshotDefinition;
				// Both rectangles are relative to the client area, so the window's client origin
				// is added to place them within the window.
				var snapshotRect = withBorder ? snapshotDefinition.CalcWithBorderRect : snapshotDefinition.SnapshotRect;
				snapshotRect.X += windowInfo.Rect.X;
				snapshotRect.Y += windowInfo.Rect.Y;
				foundWindow = windowInfo.Window;
				foundRect = snapshotRect;
				foundSnapshotDefinition = snapshotDefinition;
				
				var ancestors =
					from window in ScreenShotHlp.EnumerateWindowAncestorsAndSelf(windowInfo.Window)
					select new {
					           	Window = window,
					           	Rect = ScreenShotHlp.GetClientRect(window),
					           	Title = ScreenShotHlp.GetWindowText(window),
					           };
				// The title comes from the last window EnumerateWindowAncestorsAndSelf yields for
				// the matched window, not from the matched window itself.
				mainWindowTitle = ancestors.Last().Title;
			}
		}

		private static string FindFileName(string windowTitle, string titleFormat)
		{
			return FindField(windowTitle, titleFormat, "filename");
		}

		/// <summary>
		/// Walks the parts in turn, separator then field. The first separator must be a prefix when
		/// no field precedes it. Each separator splits the remaining text once; if the field just
		/// before it is the one requested, the text before the separator is returned. A trailing
		/// field is returned with the rest of the text. For "Emu - {filename}" and "Emu -
		/// game.tap", the separator leaves "game.tap", which the trailing field "filename" returns.
		/// A missing separator or null format gives null.
		/// </summary>
		private static string FindField(string str, string format, string fieldName)
		{
			var isSeparator = true;
			var s = str;
			string prevFieldName = null;
			var parts = SplitIntoSeparatorsAndFields(format);
			foreach (var part in parts)
			{
				if (isSeparator)
				{
					var separator = part;
					if (prevFieldName == null && !s.StartsWith(separator))
						return null;
					var segments = s.Split(new[]{separator}, 2, StringSplitOptions.None);
					if (part.Length > 0 && segments.Length == 1)
						return null;
					if (prevFieldName != null && prevFieldName == fieldName)
						return segments[0];
					s = segments.Length > 1 ? segments[1] : segments[0];
					isSeparator = false;
				}
				else
				{
					prevFieldName = part;
					isSeparator = true;
				}
			}
			if (isSeparator && prevFieldName != null && prevFieldName == fieldName)
				return s;
			return null;
		}

		/// <summary>
		/// Yields separator and field parts in turn, always starting with a separator, which may be
		/// empty. In separator text "{{" is skipped and later unescaped. Text after the last
		/// closing brace is not yielded. "Emu - {filename}" gives "Emu - " and "filename".
		/// </summary>
		private static IEnumerable<string> SplitIntoSeparatorsAndFields(string format)
		{
			if (format != null)
			{
				var isSeparator = true;
				var start = 0;
				for (var i = 0; i < format.Length; i++)
				{
					var ch = format[i];
					if (isSeparator)
					{
						if (ch == '{')
						{
							if (i + 1 < format.Length && format[i + 1] != '{')
							{
								yield return format.Substring(start, i - start).Replace("{{", "{").Replace("}}", "}");
								isSeparator = false;
								start = i+1;
							}
							else
								i++;
						}
					}
					else
					{
						if (ch == '}')
						{
							yield return format.Substring(start, i - start).Replace("{{", "{").Replace("}}", "}");
							isSeparator = true;
							start = i+1;
						}
					}
				 }
			}
		}

		/// <summary>
		/// Numbers files by the text between the base name and the extension; a bare name counts as
		/// 1. With "game.png" and "game2.png" present, max is 2 and "game3.png" is returned. With
		/// no matches, max is null and "game.png" itself is used.
		/// </summary>
		private string FindSavePath(string dir, string name)
		{
			var nameWithoutExtension = Path.GetFileNameWithoutExtension(name);
			var extension = Path.GetExtension(name);
			var filter = String.Format("{0}*{1}", nameWithoutExtension, extension);
			var files = Directory.Exists(dir) ? Directory.GetFiles(dir, filter) : Array<string>.Empty;
			var max = files.Max(file => {
			                        	var fileName = Path.GetFileName(file);
			                        	var numberString = fileName.Substring(nameWithoutExtension.Length, fileName.Length - nameWithoutExtension.Length - extension.Length);
			                        	if (numberString == "") return 1;
			                        	return numberString.ToInt();
			                        });
			var step = max.HasValue ? max.Value+1 : 1;
			var resultFileName = String.Format(step == 1 ? "{0}{2}" : "{0}{1}{2}", nameWithoutExtension, step, extension);
			return Path.Combine(dir, resultFileName);
		}

        public ObservableCollection<SnapshotDefinition> SnapshotDefinitions
		{
			get { return settings.SnapshotDefinitions; }
		}

		private void BrowseButton_Click(object sender, RoutedEventArgs e)
		{
			using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog{
				Description = "Выбери папку куда сохранять снимки",
				SelectedPath = SavePath.Text,
				ShowNewFolderButton = true
			})
			{
				var result = folderBrowserDialog.ShowDialog();
				if (result == System.Windows.Forms.DialogResult.OK)
				{
					SavePath.Text = folderBrowserDialog.SelectedPath;
				}
			}
		}

		private void WithBorder_Click(object sender, RoutedEventArgs e)
		{
			RefreshSnapshots();
		}

		/// <summary>
		/// Showing the emulators pane frees snapshotPane's width from the scroll viewer's
		/// ActualWidth and widens the window by the pane's width. Hiding it reverses both steps.
		/// </summary>
		private void EmulatorsButton_Click(object sender, RoutedEventArgs e)
		{
			if (EmulatorsButton.IsChecked == true)
			{
				BindingOperations.ClearBinding(snapshotPane, WidthProperty);
				scroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
				Width += emulatorsPane.ActualWidth;
			}
			else
			{
				scroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
				BindingOperations.SetBinding(snapshotPane, WidthProperty, new Binding("ActualWidth"){
					ElementName = "scroll"
				});
				Width -= emulatorsPane.ActualWidth;
			}
		}

		public SnapshotDefinition NewEmulatorParameters
		{
			get { return _NewEmulatorParameters; }
			set
			{
				_NewEmulatorParameters = value;
				NotifyPropertyChanged("NewEmulatorParameters");
			}
		}

		/// <summary>
		/// Non-null only while a finder drag is in progress; the mouse-move and mouse-up handlers
		/// act only then.
		/// </summary>
		private DispatcherFrame finderFrame;
		
		/// <summary>
		/// Capturing the mouse makes moves and the release over other applications still reach this
		/// window. PushFrame runs a nested message loop until Window_MouseUp clears Continue, and
		/// only then is the new definition previewed. The finally block restores the cursor, finder
		/// and capture even if something throws.
		/// </summary>
		private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Mouse.Capture(this);
			try
			{
				finderFrame = new DispatcherFrame(exitWhenRequested: true);
				var cursor = CursorHlp.CreateCursor(Finder, new System.Windows.Point(.5, .5));
				Cursor = cursor;
				Finder.Visibility = System.Windows.Visibility.Hidden;
				Dispatcher.PushFrame(finderFrame);
				RefreshSnapshots();
			}
			finally
			{
				Cursor = null;
				Finder.Visibility = System.Windows.Visibility.Visible;
				finderFrame = null;
				Mouse.Capture(null);
			}
		}
		
		/// <summary>
		/// Windows of this process are ignored, so hovering over the workshop itself changes
		/// nothing. The definition gets the process name, the client size at origin 0,0 and a
		/// centred snapshot rectangle. NotifyPropertyChanged(null) tells listeners that all of its
		/// properties changed.
		/// </summary>
		private void Window_MouseMove(object sender, MouseEventArgs e)
		{
			if (finderFrame != null)
			{
				var pos = e.GetPosition(this);
				var absPos = PointToScreen(pos);
				IntPtr window = User32.WindowFromPoint(new POINT{x = (int) absPos.X, y = (int) absPos.Y});
				int processId;
				User32.GetWindowThreadProcessId(window, out processId);
				if (processId != Process.GetCurrentProcess().Id)
				{
					Process process = Process.GetProcessById(processId);
					Int32Rect clientRect = ScreenShotHlp.GetClientRect(window);
					EnsureNewEmulatorParameters();
					var newEmulatorParameters = NewEmulatorParameters;
					newEmulatorParameters.ProcessName = process.ProcessName;
					newEmulatorParameters.WindowRect = new Int32Rect(0, 0, clientRect.Width, clientRect.Height);
					newEmulatorParameters.SnapshotRect = FindSnapshotRect(newEmulatorParameters.WindowRect);
					newEmulatorParameters.NotifyPropertyChanged(null);
				}
			}
		}

		/// <summary>
		/// Largest whole multiple (1 to 10) of 256x192 that fits, centred in the window. For
		/// 640x480, scale is 2, giving 512x384 at (64, 48). A window smaller than 256x192 is returned
		/// as is.
		/// </summary>
		private static Int32Rect FindSnapshotRect(Int32Rect windowRect)
		{
			var normalSize = MinWindowRect.Size();
			// LastOrDefault returns 0 when even scale 1 does not fit, and the caller checks for
			// that.
			var scale = Enumerable.Range(1, 10).LastOrDefault(i => (normalSize.Width*i <= windowRect.Width) && !(normalSize.Height*i > windowRect.Height));
			if (scale == 0) return windowRect;
			var size = new Size(normalSize.Width * scale, normalSize.Height * scale);
			return new Int32Rect(windowRect.X+(windowRect.Width-size.Width)/2, windowRect.Y+(windowRect.Height-size.Height)/2, size.Width, size.Height);
		}

		private void Window_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (finderFrame != null)
				finderFrame.Continue = false;
		}

		private void AddOk_Button_Click(object sender, RoutedEventArgs e)
		{
			OnAddComplete(true);
		}

		private void AddCancel_Button_Click(object sender, RoutedEventArgs e)
		{
			OnAddComplete(false);
		}

		/// <summary>
		/// OK with no process name returns early, keeping the panel open and the parameters intact.
		/// Otherwise the definition is added, scrolled into view and the settings saved. Both OK
		/// and Cancel then clear the parameters, uncheck the add button and refresh.
		/// </summary>
		private void OnAddComplete(bool isOk)
		{
			if (isOk)
			{
				var parameters = NewEmulatorParameters;
				if (parameters.ProcessName.IsNullOrEmpty())
					return;
                SnapshotDefinitions.Add(parameters); // Добавляем новый эмулятор...
			    var dependencyObject = EmulatorsList.ItemContainerGenerator.ContainerFromItem(parameters);
                dependencyObject.As<FrameworkElement>()._n(frameworkElement =>
                    frameworkElement.BringIntoView()); // ...и скроллируем список эмуляторов в нужное место. Для новых эмуляторов вставка идет в конец списка.
                SaveSettings(settings);
			}
			NewEmulatorParameters = null;
			AddEmulatorButton.IsChecked = false;
			RefreshSnapshots();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		private void AddEmulatorButton_Checked(object sender, RoutedEventArgs e)
		{
			EnsureNewEmulatorParameters();
		}

		/// <summary>
		/// Creates the defaults only when nothing is pending, so re-checking the button or dragging
		/// the finder again keeps the edits in progress. The default title format treats the text
		/// before " - " as the file name.
		/// </summary>
		private void EnsureNewEmulatorParameters()
		{
			if (NewEmulatorParameters == null)
				NewEmulatorParameters = new SnapshotDefinition {
				                                               	WindowRect = MinWindowRect,
				                                               	SnapshotRect = MinWindowRect,
				                                               	WindowTitleFormat = "{filename} - {}",
				                                               };
		}

		/// <summary>
		/// RemovedItems is empty when there was no previous selection, so settings are saved only
		/// when the format actually changes.
		/// </summary>
		private void imageFormatSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			bool hasChanged = e.RemovedItems.Count > 0;
			if (hasChanged)
				SaveSettings(Settings);
		}

		/// <summary>
		/// Saves the whole settings object on every click, so a checkbox change persists right
		/// away.
		/// </summary>
		private void CheckBox_Click(object sender, RoutedEventArgs e)
		{
			SaveSettings(Settings);
		}
	}
}
