using System;
using System.IO;
using Microsoft.Win32;

namespace Calbelia.Pen.Utils
{
	/// <summary>
	/// The product's settings, kept in the registry.
	/// </summary>
	public class LRegManager
	{
		private const string KeyPath = @"Software\Calbelia\Pen";

		/// <summary>
		/// A setting's value: a number (dw) or, when sz is not empty, a string.
		/// </summary>
		public struct RegValue
		{
			public int dw;
			public string sz;
		}

		/// <summary>
		/// The settings
		/// </summary>
		public enum RegEnum
		{
			LAST_BITMAP_RESOLUTION,
			STROKES_WIDTH
		}

		public enum RegOpEnum
		{
			SET_VALUE
		}

		public enum SpecialFolderPathEnum
		{
			MyPenDocument
		}

		/// <summary>
		/// Stores (SET_VALUE) a setting of the current user.
		/// </summary>
		public static void GetSetValue(RegEnum key, RegOpEnum operation, ref RegValue regValue)
		{
			using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(KeyPath))
			{
				if (regValue.sz != null && regValue.sz.Length > 0)
				{
					regKey.SetValue(key.ToString(), regValue.sz);
				}
				else
				{
					regKey.SetValue(key.ToString(), regValue.dw, RegistryValueKind.DWord);
				}
			}
		}

		/// <summary>
		/// Reads a number setting, of the current user or of the machine; 0 when never stored.
		/// </summary>
		public static void GetValue(RegEnum key, ref int value, bool currentUser)
		{
			object stored = Read(key, currentUser);
			value = (stored is int) ? (int)stored : 0;
		}

		/// <summary>
		/// Reads a string setting, of the current user or of the machine; empty when never stored.
		/// </summary>
		public static void GetValue(RegEnum key, ref string value, bool currentUser)
		{
			object stored = Read(key, currentUser);
			value = (stored is string) ? (string)stored : "";
		}

		/// <summary>
		/// Returns the path of a folder of the user's, ending in a separator.
		/// </summary>
		public static string GetSpecialFolderPath(SpecialFolderPathEnum folder)
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Pen Documents") + Path.DirectorySeparatorChar;
		}

		private static object Read(RegEnum key, bool currentUser)
		{
			using (RegistryKey regKey = (currentUser ? Registry.CurrentUser : Registry.LocalMachine).OpenSubKey(KeyPath))
			{
				return (regKey == null) ? null : regKey.GetValue(key.ToString());
			}
		}
	}
}
