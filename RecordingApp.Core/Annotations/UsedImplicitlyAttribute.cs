/*
 * Marks a type that is used only through reflection or XAML, so it is not reported as unused.
 */
using System;

namespace RecordingApp.Core.Annotations
{
	public sealed class UsedImplicitlyAttribute : Attribute
	{
	}
}
