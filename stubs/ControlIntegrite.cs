// Stand-in for the outside library Atih.ePMSI (ControlIntegrite), which can't be had:
// the signature is the MD5 of the files' bytes, read in the given order, in upper-case hex.
using System;
using System.IO;
using System.Security.Cryptography;

namespace Atih.ePMSI
{
	public static class ControlIntegrite
	{
		public static string CalculVersion(string[] fichiers)
		{
			using (MD5 md5 = MD5.Create())
			{
				foreach (string fichier in fichiers)
				{
					byte[] contenu = File.ReadAllBytes(fichier);
					md5.TransformBlock(contenu, 0, contenu.Length, null, 0);
				}
				md5.TransformFinalBlock(new byte[0], 0, 0);
				return BitConverter.ToString(md5.Hash).Replace("-", "");
			}
		}
	}
}
