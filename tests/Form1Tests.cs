/*
 * Drives Form1 through its buttons and modal dialogs with xUnit, builds export archives in memory
 * and checks the merged archive the form writes. Each test gets its own temporary folder Racine
 * and a shown Form1. Cliquer presses a private button found by Lire, while Repondre's timer
 * answers each dialog that the click opens, with answers queued from Fichiers, Dossier or Annuler,
 * and collects the text of every message box. Export, Zip and Signature build inputs whose
 * manifest holds ControlIntegrite.CalculVersion over the csv. Entrees unpacks the result so that
 * its contents can be compared as bytes or text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Atih.ePMSI;
using OutilsConcat;
using Xunit;

// Every Form1 wipes the same working folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OutilsConcat.Tests
{
	public class Form1Tests : IDisposable
	{
		/// <summary>
		/// Header plus two rows of ten columns; row B leaves c6 empty, and the merge must keep that
		/// cell empty rather than prefix it.
		/// </summary>
		private const string Csv = "c0;c1;c2;c3;c4;c5;c6;c7;c8;c9\nA;1;2;3;4;50;60;70;80;9\nB;1;2;3;4;250;;71;81;9\n";
		/// <summary>
		/// The second row has an empty num, which the merge leaves empty while 10 becomes 2_10.
		/// </summary>
		private const string Pmsi = "num;rss\n10;R1\n;R2\n";
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets a fresh folder.
		/// </summary>
		private string Racine = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		private Form1 Fenetre;

		public Form1Tests()
		{
			Directory.CreateDirectory(Racine);
			Fenetre = new Form1();
			// PerformClick raises Click only on a control that can be selected, and that needs the
			// form to be shown.
			Fenetre.Show();
		}

		public void Dispose()
		{
			Fenetre.Dispose();
			// The delete is recursive, so it also removes the output folders and every archive
			// written during the test.
			Directory.Delete(Racine, true);
		}

		[Fact]
		public void DemarrageVideLeDossierDeTravail()
		{
			// The working path ends with a separator, since file and folder names are appended to
			// it directly.
			string travail = (string)Lire(Fenetre, "CheminTravail");
			File.WriteAllText(travail + "reste.txt", "");
			// Constructing a second window is enough to empty the working folder and create it
			// again.
			new Form1().Dispose();
			Assert.True(Directory.Exists(travail));
			Assert.False(File.Exists(travail + "reste.txt"));
		}

		[Fact]
		public void AjoutSansDoublon()
		{
			string a = Fichier("a.zip", new byte[0]), b = Fichier("b.zip", new byte[0]);
			// The file dialog gets both paths at once, as a multiple selection.
			Cliquer("btnAjouter", DialogResult.OK, Fichiers(a, b));
			Cliquer("btnAjouter", DialogResult.OK, Fichiers(a));
			ListView liste = (ListView)Lire(Fenetre, "lvExports");
			// Items are keyed by full path in Name and added checked, and adding a a second time
			// still leaves a single item for it.
			Assert.Equal(new[] { a, b }, liste.CheckedItems.Cast<ListViewItem>().Select(i => i.Name));
			Assert.Equal(2, liste.Items.Count);
		}

		[Fact]
		public void SuppressionDesCochees()
		{
			Cliquer("btnAjouter", DialogResult.OK, Fichiers(Fichier("a.zip", new byte[0]), Fichier("b.zip", new byte[0]), Fichier("c.zip", new byte[0])));
			ListView liste = (ListView)Lire(Fenetre, "lvExports");
			// Only b is unchecked, so deleting the checked items should leave b alone.
			liste.Items[1].Checked = false;
			Cliquer("btnSupprimer", DialogResult.OK);
			Assert.Equal(new[] { Path.Combine(Racine, "b.zip") }, liste.Items.Cast<ListViewItem>().Select(i => i.Name));
		}

		// A first archive without a correspondence file takes the second one's, header included.
		[Theory]
		[InlineData(true, "750000001", Pmsi + "2_10;R1\n;R2\n")]
		[InlineData(false, "750000002", "num;rss\n2_10;R1\n;R2\n")]
		public void RegroupementDeDeuxArchives(bool correspondance, string prefixePmsi, string pmsiAttendu)
		{
			Cliquer("btnAjouter", DialogResult.OK, Fichiers(Export("750000001", "premiere", correspondance), Export("750000002", "seconde")));
			// A second merge on the same window unpacks the same archives again.
			foreach (string nom in new[] { "sortie1", "sortie2" })
			{
				string sortie = Directory.CreateDirectory(Path.Combine(Racine, nom)).FullName;
				List<string> messages = Cliquer("btnConcatener", DialogResult.OK, Dossier(sortie));
				// Single checks that each merge writes exactly one file.
				string archive = Directory.GetFiles(sortie).Single();
				Assert.Matches(@"^750000001\.2018\.RDTH\.\d{14}\.zip$", Path.GetFileName(archive));
				Assert.StartsWith("Regroupement des archives: ", messages[0]);
				// The message gives the full output path, joined with a backslash.
				Assert.EndsWith(sortie + @"\" + Path.GetFileName(archive), messages[0]);

				Dictionary<string, byte[]> externe = Entrees(File.ReadAllBytes(archive));
				// With correspondance false the first archive has no correspondence file, so the
				// merged one carries the second archive's prefix 750000002.
				Assert.Equal(new[] { prefixePmsi + ".2018.rdth.corresp_pmsi.csv", "750000001.2018.rdth.zip" }.OrderBy(k => k), externe.Keys.OrderBy(k => k));
				Assert.Equal(pmsiAttendu, new StreamReader(new MemoryStream(externe[prefixePmsi + ".2018.rdth.corresp_pmsi.csv"])).ReadToEnd());
				Dictionary<string, byte[]> interne = Entrees(externe["750000001.2018.rdth.zip"]);
				Assert.Equal(new[] { "750000001.2018.rdth.csv", "manifeste.mnf" }, interne.Keys.OrderBy(k => k));
				string csv = Encoding.UTF8.GetString(interne["750000001.2018.rdth.csv"]);
				// The second archive's "50" must not become the first one's "250".
				Assert.Equal(Csv + "A;1;2;3;4;2_50;2_60;2_70;2_80;9\nB;1;2;3;4;2_250;;2_71;2_81;9\n", csv);
				// The manifest's first line must be the signature of the merged csv as it was
				// written.
				Assert.Equal(Signature(csv), new StreamReader(new MemoryStream(interne["manifeste.mnf"])).ReadLine());
			}
		}

		[Theory]
		[InlineData("seule", "erreur: Veuillez sélectionner au moins 2 archives")]
		[InlineData("annulé", null)]
		[InlineData("sans données", "erreur: seconde.zip n'est pas valide : Impossible der touver le fichier contenant les données '*2018.rdth.zip'")]
		[InlineData("sans csv", "erreur: seconde.zip n'est pas valide : Impossible de trouver le fichier '*2018.rdth.csv'")]
		[InlineData("sans manifeste", "erreur: seconde.zip n'est pas valide : Impossible de trouver le fichier '*2018.rdth.csv'")]
		[InlineData("signature", "erreur: seconde.zip n'est pas valide : signature des données invalide")]
		public void RegroupementRefuse(string cas, string attendu)
		{
			// Each case gives the second archive. seule adds none, and annulé uses a valid one, so
			// that only the cancelled folder dialog stops the merge.
			Dictionary<string, byte[]> secondes = new Dictionary<string, byte[]>
			{
				{ "annulé", File.ReadAllBytes(Export("750000002", "valide")) },
				{ "sans données", Zip("autre.txt", "") },
				{ "sans csv", Zip("750000002.2018.rdth.zip", Zip("manifeste.mnf", Signature(Csv))) },
				{ "sans manifeste", Zip("750000002.2018.rdth.zip", Zip("750000002.2018.rdth.csv", Csv)) },
				{ "signature", Zip("750000002.2018.rdth.zip", Zip("750000002.2018.rdth.csv", Csv, "manifeste.mnf", Signature(Csv + "\n"))) },
			};
			List<string> archives = new List<string> { Export("750000001", "premiere") };
			if (secondes.ContainsKey(cas))
			{
				archives.Add(Fichier("seconde.zip", secondes[cas]));
			}
			Cliquer("btnAjouter", DialogResult.OK, Fichiers(archives.ToArray()));
			string sortie = Directory.CreateDirectory(Path.Combine(Racine, "sortie")).FullName;

			// Annuler closes the folder dialog with Cancel instead of choosing sortie.
			List<string> messages = Cliquer("btnConcatener", DialogResult.OK, cas == "annulé" ? (Action<Form>)Annuler : Dossier(sortie));

			// No case may leave an output archive behind.
			Assert.Empty(Directory.GetFiles(sortie));
			if (attendu == null)
			{
				Assert.Empty(messages);
			}
			else
			{
				// StartsWith lets the message go on past the expected text.
				Assert.StartsWith(attendu, messages.Single());
			}
			if (cas == "sans données")
			{
				// The unpacking folder of the rejected archive must not remain under the working
				// path.
				Assert.False(Directory.Exists((string)Lire(Fenetre, "CheminTravail") + "seconde_zip"));
			}
		}

		[Fact]
		public void MessageAskRenvoieLaReponse()
		{
			bool oui = false, non = true;
			// Yes and No are handed to the message box as its result.
			Repondre(() => oui = Messages.MessageAsk("titre", "question"), DialogResult.Yes);
			Repondre(() => non = Messages.MessageAsk("titre", "question"), DialogResult.No);
			Assert.True(oui);
			Assert.False(non);
		}

		// An export archive as the README describes it, its manifest signed over the csv.
		private string Export(string prefixe, string nom, bool correspondance = true)
		{
			// Inner archive: the csv and a manifest whose first line is the signature of that csv.
			byte[] donnees = Zip(prefixe + ".2018.rdth.csv", Csv, "manifeste.mnf", Signature(Csv) + "\r\n");
			object[] entrees = { prefixe + ".2018.rdth.zip", donnees, prefixe + ".2018.rdth.corresp_pmsi.csv", Pmsi };
			// Take(4) keeps both name/content pairs; Take(2) keeps only the inner archive and
			// leaves out the correspondence file.
			return Fichier(nom + ".zip", Zip(entrees.Take(correspondance ? 4 : 2).ToArray()));
		}

		private string Signature(string contenu)
		{
			// CalculVersion takes paths, so the content is written to a file in Racine first;
			// GetBytes adds no byte order mark, so the hash covers the text alone.
			return ControlIntegrite.CalculVersion(new[] { Fichier("signe.csv", Encoding.UTF8.GetBytes(contenu)) });
		}

		private string Fichier(string nom, byte[] contenu)
		{
			string chemin = Path.Combine(Racine, nom);
			File.WriteAllBytes(chemin, contenu);
			return chemin;
		}

		// Entries given as name, then content (a string or bytes).
		private static byte[] Zip(params object[] entrees)
		{
			MemoryStream flux = new MemoryStream();
			using (ZipArchive archive = new ZipArchive(flux, ZipArchiveMode.Create))
			{
				for (int n = 0; n < entrees.Length; n += 2)
				{
					// Content given as bytes is used as it is; otherwise it must be a string,
					// which is encoded as UTF-8.
					byte[] contenu = entrees[n + 1] as byte[] ?? Encoding.UTF8.GetBytes((string)entrees[n + 1]);
					using (Stream entree = archive.CreateEntry((string)entrees[n]).Open())
					{
						entree.Write(contenu, 0, contenu.Length);
					}
				}
			}
			// ToArray is read after the archive is disposed, so the central directory has been
			// written, and ToArray still works on the closed stream.
			return flux.ToArray();
		}

		private static Dictionary<string, byte[]> Entrees(byte[] zip)
		{
			using (ZipArchive archive = new ZipArchive(new MemoryStream(zip)))
			{
				// Keys are full entry names, so a duplicate name would make ToDictionary throw.
				return archive.Entries.ToDictionary(e => e.FullName, e =>
				{
					MemoryStream flux = new MemoryStream();
					using (Stream entree = e.Open())
					{
						entree.CopyTo(flux);
					}
					return flux.ToArray();
				});
			}
		}

		private List<string> Cliquer(string bouton, DialogResult resultat, params Action<Form>[] reponses)
		{
			return Repondre(((Button)Lire(Fenetre, bouton)).PerformClick, resultat, reponses);
		}

		// Runs the action while a timer answers its modal dialogs: each file or folder dialog takes
		// the next answer; each message box is noted as "caption: text" and closed with resultat.
		private static List<string> Repondre(Action action, DialogResult resultat, params Action<Form>[] reponses)
		{
			List<string> messages = new List<string>();
			HashSet<Form> vus = new HashSet<Form>();
			Queue<Action<Form>> attente = new Queue<Action<Form>>(reponses);
			// A Windows Forms timer ticks on the UI thread, and its ticks keep coming while a
			// modal dialog runs its own message loop inside action.
			using (Timer minuteur = new Timer { Interval = 100 })
			{
				minuteur.Tick += (s, e) =>
				{
					// ToList takes a copy, since answering a dialog can close it while the forms
					// are being enumerated.
					foreach (Form dialogue in Application.OpenForms.Cast<Form>().ToList())
					{
						// vus makes sure each dialog is answered once, even if it is still open on
						// a later tick.
						if (dialogue is Form1 || !dialogue.Visible || !vus.Add(dialogue))
						{
							continue;
						}
						// A form with a private msgbox_text field is treated as a message box.
						FieldInfo texte = dialogue.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
						if (texte != null)
						{
							messages.Add(dialogue.Text + ": " + texte.GetValue(dialogue));
							dialogue.DialogResult = resultat;
						}
						else
						{
							// Any other dialog takes the next queued answer, so answers must be
							// given in the order the dialogs open; with none left, Dequeue throws.
							attente.Dequeue()(dialogue);
						}
					}
				};
				minuteur.Start();
				action();
			}
			return messages;
		}

		private static Action<Form> Fichiers(params string[] chemins)
		{
			return f =>
			{
				// The owner field of the dialog's form leads to the dialog object whose controls
				// are filled.
				object dialogue = Lire(f, "owner");
				((Control)Lire(dialogue, "fileNameComboBox")).Text = string.Join(" ", chemins.Select(c => "\"" + c + "\""));
				((Button)Lire(dialogue, "openSaveButton")).PerformClick();
			};
		}

		private static Action<Form> Dossier(string chemin)
		{
			return f =>
			{
				((FolderBrowserDialog)Lire(f, "owner")).SelectedPath = chemin;
				// Setting DialogResult closes the modal dialog with OK.
				f.DialogResult = DialogResult.OK;
			};
		}

		private static void Annuler(Form f)
		{
			// Cancel makes the caller act as if no folder was chosen.
			f.DialogResult = DialogResult.Cancel;
		}

		// A private field, looked up through the base types too.
		private static object Lire(object objet, string nom)
		{
			FieldInfo champ = null;
			// The walk stops at the first type that declares the field; with a name no type
			// declares, it goes past object and calls GetField on null.
			for (Type type = objet.GetType(); champ == null; type = type.BaseType)
			{
				champ = type.GetField(nom, BindingFlags.NonPublic | BindingFlags.Instance);
			}
			return champ.GetValue(objet);
		}
	}
}
