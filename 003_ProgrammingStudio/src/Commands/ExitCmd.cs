/*
 * Closes the application window obtained from the service locator, then ends the process with exit
 * code 0.
 */
using System;
using System.Windows;
using Common.Commands;
using Common.Services;


namespace ProgrammingStudio.Commands
{
	class ExitCmd : SimpleCommand
	{
		protected override void ExecuteHook()
		{
			ServiceLocator.I.Get<ApplicationWindow>().Close();
			Environment.Exit(0);
		}
	}
}
