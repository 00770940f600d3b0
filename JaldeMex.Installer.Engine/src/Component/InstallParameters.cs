/*
 * Holds install parameters as a serializable string dictionary; its text form writes each pair as
 * " key=value", so it starts with a space.
 */
using System;
using System.Collections.Generic;

namespace JaldeMex.Installer.Engine.Component
{
	[Serializable]
	public class InstallParameters : Dictionary<string, string>
	{
		public override string ToString()
		{
			var text = "";

			foreach (var key in Keys)
			{
				text = text + " " + key + "=" + this[key];
			}

			return text;
		}
	}
}
