/*
 * Shows an open-file dialog limited to .txt documents and, when the user confirms, asks the
 * application window from the service locator to navigate to the chosen file path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common.Commands;
using Common.Services;
using Microsoft.Win32;
using ProgrammingStudio.Sources;


namespace ProgrammingStudio.Commands
{
	class OpenFileCmd : AbstractCommand
	{
		public OpenFileCmd(UIElement element)
			: base(element)
		{
		}

		protected override void ExecuteHook()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.DefaultExt = ".txt";
			dlg.Filter = "Text documents (.txt)|*.txt";
			// ShowDialog returns a nullable bool, so only an explicit true proceeds; cancel or
			// null leaves everything unchanged.
			Nullable<bool> result = dlg.ShowDialog();
			if (result == true)
			{
				ServiceLocator.I.Get<ApplicationWindow>().NavigateTo(dlg.FileName);
			}
		}
	}
}
