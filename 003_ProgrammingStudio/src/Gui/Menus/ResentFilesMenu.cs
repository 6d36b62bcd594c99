/*
 * Builds a submenu of recently used files from the "ResentFiles" string collection in the
 * settings, with one item per stored path that opens the file through its own command. The
 * collection is created empty and saved the first time it is missing. The submenu is rebuilt
 * whenever an opened source changes its path.
 */
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using Common;
using Common.Commands;
using Common.Languages;
using Common.Settings;
using Common.Services;

using ProgrammingStudio.Commands;
using ProgrammingStudio.Sources;
using ProgrammingStudio.Sources.SingleFiles;


namespace ProgrammingStudio.Gui.Menus
{
	/// <summary>
	/// Resent files file menu.
	/// </summary>
	class ResentFilesMenu: MenuItem
	{
		ApplicationWindow applicationWindow;

		/// <summary>
		/// Construct a new resent file file menu.
		/// </summary>
		internal ResentFilesMenu(ApplicationWindow applicationWindow)
		{
			this.applicationWindow = applicationWindow;

			new LDependencyPropertyBinding(this, HeaderProperty, "menu-item.resent-files");

			SingleFileService singleFileService = ServiceLocator.I.Get<SingleFileService>();

			// Creating the empty collection here lets UpdateResentFilesMenu read the setting
			// without a default value and take its Count.
			if (ServiceLocator.I.Get<SettingsService>().Get<StringCollection>("ResentFiles", null) == null)
			{
				ServiceLocator.I.Get<SettingsService>().Set("ResentFiles", new StringCollection());
				ServiceLocator.I.Get<SettingsService>().Save();
			}

			UpdateResentFilesMenu();
			ServiceLocator.I.Get<OpenedSourceFileService>().SourcePathChanged += OnSourcePathChanged;
		}

		/// <summary>
		/// Event handler for when the path of a source code changes.
		/// </summary>
		internal void OnSourcePathChanged(string oldPath, string newPath)
		{
			UpdateResentFilesMenu();
		}

		/// <summary>
		/// Updates the resent menu.
		/// </summary>
		private void UpdateResentFilesMenu()
		{
			StringCollection resentFilesCollection = ServiceLocator.I.Get<SettingsService>().Get<StringCollection>("ResentFiles");

			// With an empty list the menu is disabled and any old items are left as they are.
			IsEnabled = (resentFilesCollection.Count > 0);

			if (IsEnabled)
			{
				// Old items are cleared before refilling, so repeated updates do not duplicate
				// entries.
				while (Items.Count > 0)
				{
					MenuItem menuItem = (MenuItem)Items[0];
					Items.Remove(menuItem);
				}

				foreach (string file in resentFilesCollection)
				{
					MenuItem menu = new MenuItem();

					// Only the file name is shown, so "work/demo.txt" appears as "demo.txt"; the
					// full path goes to the command and the Tag.
					menu.Header = Path.GetFileName(file);
					// The icon is cloned for each item because a WPF element can have only one
					// visual parent.
					menu.Icon = (ResourceBase.I.Resources["textIcon"] as Image).Clone();
					menu.Command = new OpenResentFileCmd(this, file);
					menu.Tag = file;

					Items.Add(menu);
				}

				IsEnabled = true;
			}
		}
	}
}
