/*
 * Navigates by making the screen the main view model's active item.
 */
using System;
using Caliburn.Micro;
using RecordingApp.Core.ViewModels;

namespace RecordingApp.Core
{
	public class AppNavigation : IAppNavigation
	{
		/// <summary>
		/// Lazy, because MainViewModel itself needs this navigation.
		/// </summary>
		private readonly Lazy<MainViewModel> main;

		public AppNavigation(Lazy<MainViewModel> main)
		{
			this.main = main;
		}

		public void Navigate(Screen screen)
		{
			main.Value.ActiveItem = screen;
		}
	}
}
