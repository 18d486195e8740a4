// Stand-in for the outside library Atih.Outils.ZipLib (AtihZipNetLib), which can't be had:
// only the members that Form1 calls, handing the work on to System.IO.Compression.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Atih.Outils.ZipLib
{
	public class AtihZipNetLib
	{
		private List<string> Fichiers = new List<string>();

		public string OutputFolder { get; set; }
		public string ZipFileName { get; set; }

		// Extracts every entry into OutputFolder, keeping its path and overwriting a file already there.
		public void Unzip()
		{
			Directory.CreateDirectory(OutputFolder);
			using (ZipArchive archive = ZipFile.OpenRead(ZipFileName))
			{
				foreach (ZipArchiveEntry entree in archive.Entries)
				{
					string cible = Path.Combine(OutputFolder, entree.FullName);
					Directory.CreateDirectory(Path.GetDirectoryName(cible));
					if (entree.Name != "")
					{
						entree.ExtractToFile(cible, true);
					}
				}
			}
		}

		// The file is stored at the archive's root under its own name.
		public void AddFileToZip(string fichier)
		{
			Fichiers.Add(fichier);
		}

		// Writes ZipFileName, replacing a file of that name, with the queued files.
		public void Zip()
		{
			File.Delete(ZipFileName);
			using (ZipArchive archive = ZipFile.Open(ZipFileName, ZipArchiveMode.Create))
			{
				foreach (string fichier in Fichiers)
				{
					archive.CreateEntryFromFile(fichier, fichier.Substring(fichier.LastIndexOfAny(new char[] { '\\', '/' }) + 1));
				}
			}
		}
	}
}
