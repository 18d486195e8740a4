/*
 * Merges several zipped archives, listed and checked in the form, into one new archive in a folder
 * the user picks. Each checked archive is unzipped into a working folder, and the "*2018.rdth.zip"
 * found inside is unzipped in turn. The CSV it holds is checked against the first line of its
 * manifest with ControlIntegrite.CalculVersion. The first archive's CSV and optional
 * correspondence file are copied as they are, and the rows of later ones are appended with their
 * identifiers prefixed. A new manifest is written, and the result is zipped twice: the CSV and
 * manifest first, then that zip plus the correspondence file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using Atih.Outils.ZipLib;
using Atih.ePMSI;
using System.Text;

namespace OutilsConcat
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Working folder used by the constructor and the merge; paths are built by plain
		/// concatenation, so the trailing backslash is required.
		/// </summary>
		private string CheminTravail = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).TrimEnd('\\') + @"\Editeur\Recueil_Radio\Concat_tmp\";

		public Form1()
		{
			InitializeComponent();

			// Anything left by an earlier run is deleted, so each launch starts with an empty
			// working folder.
			if (Directory.Exists(CheminTravail))
			{
				Directory.Delete(CheminTravail, true);
			}
			Directory.CreateDirectory(CheminTravail);
		}

		private void btnAjouter_Click(object sender, EventArgs e)
		{
			OpenFileDialog f = new OpenFileDialog();
			f.Title = "Selectionner un ou plusieurs fichiers Export";
			f.ShowReadOnly = true;
			f.Multiselect = true;
			f.Filter = "*.zip|*.zip";

			if (f.ShowDialog() == DialogResult.OK)
			{
				foreach (string Fichier in f.FileNames)
				{
					// Each item's Name is the full path, so a file already listed is skipped
					// rather than added twice.
					if (!lvExports.Items.ContainsKey(Fichier))
					{
						ListViewItem i = new ListViewItem(Fichier);
						i.Name = Fichier;
						// Items start checked because both removal and merging act on checked
						// items, not on the selection.
						i.Checked = true;
						lvExports.Items.Add(i);
					}
				}
			}
		}

		private void btnSupprimer_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem i in lvExports.CheckedItems)
			{
				lvExports.Items.Remove(i);
			}
		}

		private void btnConcatener_Click(object sender, EventArgs e)
		{
			try
			{
				string CheminNewExport = CheminTravail + "NewExport" + @"\";
				string NewPMSI = null;
				string sanssuffixe = "";
				string Newverdth = "";
				string NewExport = null;
				int i = 0;
				// Zero or one checked archive raises this message, which the catch below shows.
				if (lvExports.CheckedItems.Count <= 1)
				{
					throw new Exception("Veuillez sélectionner au moins 2 archives 'Radiothérapie' à regrouper.");
				}
				string cheminfolder = null;
				FolderBrowserDialog DialogBrowse = new FolderBrowserDialog();
				DialogBrowse.Description = "Enregistrer le nouvel export sous";
				if (DialogBrowse.ShowDialog() == DialogResult.OK)
				{
					cheminfolder = DialogBrowse.SelectedPath + @"\";
				}
				else
				{
					// Cancelling the folder dialog ends the click before any file is touched.
					return;
				}

				Cursor = Cursors.WaitCursor;
				// The order of checked items decides which archive comes first: it is copied
				// unchanged and gives its name to the output.
				foreach (ListViewItem item in lvExports.CheckedItems)
				{
					FileInfo fi = new FileInfo(item.Text);
					AtihZipNetLib zip;

					// decompression zip principal
					zip = new AtihZipNetLib();
					// For example "a.zip" is unpacked into the working subfolder "a_zip".
					zip.OutputFolder = CheminTravail + fi.Name.Replace(@".zip", @"_zip");
					// A folder left by an earlier merge or by an archive of the same name is removed first.
					if (Directory.Exists(zip.OutputFolder)) { Directory.Delete(zip.OutputFolder, true); }
					zip.ZipFileName = fi.FullName;
					zip.Unzip();
					DirectoryInfo di = new DirectoryInfo(zip.OutputFolder);
					if (di.GetFiles(@"*2018.rdth.zip").Length == 0)
					{
						Directory.Delete(di.FullName, true);
						throw new Exception(fi.Name + " n'est pas valide : Impossible der touver le fichier contenant les données '*2018.rdth.zip'");
					}
					FileInfo FileZipRdTh = di.GetFiles(@"*2018.rdth.zip")[0];
					//decompression zip radiotherapie
					zip = new AtihZipNetLib();
					zip.OutputFolder = di + @"\" + FileZipRdTh.Name.Replace(@".zip", @"_zip");
					zip.ZipFileName = FileZipRdTh.FullName;
					zip.Unzip();

					FileInfo FileManifeste = new FileInfo(zip.OutputFolder + @"\manifeste.mnf");
					FileInfo[] filesTemp = new DirectoryInfo(zip.OutputFolder).GetFiles(@"*.2018.rdth.csv");
					if (filesTemp.Length == 0 || !FileManifeste.Exists)
					{
						throw new Exception(fi.Name + " n'est pas valide : Impossible de trouver le fichier '*2018.rdth.csv'");
					}

					StreamReader sr = new StreamReader(FileManifeste.FullName);
					string StrVersion = sr.ReadLine();
					sr.Close();
					// The hash of the CSV must equal the manifest's first line; any mismatch stops
					// the whole merge.
					if (ControlIntegrite.CalculVersion(new string[] { filesTemp[0].FullName }) != StrVersion)
					{
						throw new Exception(fi.Name + " n'est pas valide : signature des données invalide");
					}

					FileInfo FileExportRdTh = new DirectoryInfo(zip.OutputFolder).GetFiles(@"*.2018.rdth.csv")[0];
					FileInfo FilePMSI = null;
					// The correspondence file is optional and is looked for in the outer folder,
					// not in the inner unzipped one.
					if (di.GetFiles(@"*2018.rdth.corresp_pmsi.csv").Length != 0) { FilePMSI = di.GetFiles(@"*2018.rdth.corresp_pmsi.csv")[0]; }

					// Counts archives processed, so the first is 1 and later archives get prefixes
					// 2, 3 and so on.
					i = i + 1;
					// A null NewExport means this is the first archive, which creates the output
					// folder.
					if (NewExport == null)
					{
						// The first nine characters of the CSV name name both the output folder
						// and the final archive; a shorter name throws, and the catch shows the
						// error.
						sanssuffixe = FileExportRdTh.Name.Substring(0, 9);
						// Clears output built by an earlier merge in the same session.
						if (Directory.Exists(CheminNewExport)) { Directory.Delete(CheminNewExport, true); }
						Directory.CreateDirectory(CheminNewExport);

						Newverdth = CheminNewExport + sanssuffixe + @".2018.rdth" + @"\";
						Directory.CreateDirectory(Newverdth);
						NewExport = Newverdth + FileExportRdTh.Name;
						File.Copy(FileExportRdTh.FullName, NewExport);

						if (FilePMSI != null) //concatener fichier pmsi
						{
							NewPMSI = CheminNewExport + FilePMSI.Name;
							File.Copy(FilePMSI.FullName, NewPMSI);
						}
					}
					else
					{
						StreamReader sr_rdth = new StreamReader(FileExportRdTh.FullName, Encoding.Default);
						StreamWriter sw_rdth = new StreamWriter(NewExport, true, Encoding.Default);

						string s1 = "";
						// The header line of every later archive is read and dropped, so the
						// output keeps only the first archive's header.
						s1 = sr_rdth.ReadLine();
						while ((s1 = sr_rdth.ReadLine()) != null)
						{
							string temp = "";
							string[] tm_array = s1.Split(';');
							for (int j = 0; j < tm_array.Length; j++)
							{
								if (j >= 5 && j <= 8)
								{
									// Columns 5 to 8 of every archive after the first get its
									// position in the checked list and "_" as a prefix, so
									// identifiers stay distinct across archives. With the third
									// archive, "1234" becomes "3_1234"; empty fields stay empty.
									// The first archive is copied unchanged.
									tm_array[j] = tm_array[j] != "" ? i.ToString() + "_" + tm_array[j] : "";
								}
								temp = temp + tm_array[j] + ";";
							}
							// The loop adds ';' after each field; TrimEnd takes off the one after
							// the last field.
							sw_rdth.WriteLine(temp.TrimEnd(';'));
						}
						if (sr_rdth != null) { sr_rdth.Close(); }
						if (sw_rdth != null) { sw_rdth.Close(); }
						if (FilePMSI != null) //concatener fichier pmsi
						{
							sr_rdth = new StreamReader(FilePMSI.FullName, Encoding.Default);
							// Without one in the first archive, the first correspondence file
							// found starts the output, with its header.
							bool entete = NewPMSI == null;
							if (entete) { NewPMSI = CheminNewExport + FilePMSI.Name; }
							sw_rdth = new StreamWriter(NewPMSI, true, Encoding.Default);

							s1 = sr_rdth.ReadLine();
							if (entete) { sw_rdth.WriteLine(s1); }
							while ((s1 = sr_rdth.ReadLine()) != null)
							{
								string temp = "";
								string[] tm_array = s1.Split(';');
								for (int j = 0; j < tm_array.Length; j++)
								{
									if (j == 0)
									{
										// Only the first column of a correspondence row is
										// prefixed, with the same archive number as that archive's
										// CSV rows.
										tm_array[j] = tm_array[j] != "" ? i.ToString() + "_" + tm_array[j] : "";
									}
									temp = temp + tm_array[j] + ";";
								}
								sw_rdth.WriteLine(temp.TrimEnd(';'));
							}
							if (sr_rdth != null) { sr_rdth.Close(); }
							if (sw_rdth != null) { sw_rdth.Close(); }
						}
					}
				}
				// The manifest is computed the same way as the check above, so the merged archive
				// passes that check when merged again.
				CreerFichierManifeste(Newverdth + "manifeste.mnf", new string[] { NewExport });

				// == compression fichier archive radiotherapie
				string FileCsvZip = Newverdth.TrimEnd('\\') + ".zip";
				AtihZipNetLib zipextraction = new AtihZipNetLib();
				zipextraction.ZipFileName = FileCsvZip;
				zipextraction.AddFileToZip(NewExport);
				zipextraction.AddFileToZip(Newverdth + @"manifeste.mnf");
				zipextraction.Zip();

				// == compression fichier archive principal
				string FileZip = cheminfolder + sanssuffixe + @".2018.RDTH." + DateTime.Now.ToString("ddMMyyyyHHmmss") + @".zip";
				zipextraction = new AtihZipNetLib();
				zipextraction.ZipFileName = FileZip;
				zipextraction.AddFileToZip(FileCsvZip);
				if (NewPMSI != null) { zipextraction.AddFileToZip(NewPMSI); }
				zipextraction.Zip();

				Cursor = Cursors.Default;
				Messages.MessageInfo("Regroupement des archives", "Regroupement des archives réalisé avec succès." + "\n" + "\n" + "Nom de la nouvelle archive : " + "\n" + FileZip);
				// Opens the destination folder once the archive is written.
				System.Diagnostics.Process.Start(cheminfolder);
			}
			catch (Exception ex)
			{
				Messages.MessageError("erreur", ex.Message);
			}
			finally
			{
				// Restores the cursor after an error as well as after success.
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Writes a single line, the CalculVersion of the given files, replacing any existing file;
		/// the finally block closes the writer if writing throws.
		/// </summary>
		private void CreerFichierManifeste(string nomfichiermanifeste, string[] strfiles)
		{
			StreamWriter sw = null;
			try
			{
				string hashfichiers = ControlIntegrite.CalculVersion(strfiles);

				sw = new StreamWriter(nomfichiermanifeste, false, Encoding.Default);
				sw.WriteLine(hashfichiers);
				sw.Close();
			}
			finally
			{
				if (sw != null)
					sw.Close();
			}
		}
	}

	/// <summary>
	/// Thin wrappers around MessageBox; MessageAsk returns true only when Yes is clicked.
	/// </summary>
	public class Messages
	{
		public static void MessageInfo(string titre, string message)
		{
			MessageBox.Show(message, titre, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		public static bool MessageAsk(string titre, string message)
		{
			if (MessageBox.Show(message, titre, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
				return true;
			else
				return false;
		}
		public static void MessageError(string titre, string message)
		{
			MessageBox.Show(message, titre, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static void MesssageToolTip(string titre, string message, Control ctrl)
		{
			ToolTip tip = new ToolTip();
			// The message is padded with a newline and spaces and stays shown for 3500
			// milliseconds.
			tip.Show("\n " + message + " \n", ctrl, 3500);
		}
	}

	static class Program
	{
		/// <summary>
		/// Windows Forms dialogs such as OpenFileDialog need the single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new Form1());
		}
	}
}
