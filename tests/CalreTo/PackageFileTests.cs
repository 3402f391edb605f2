/*
 * Round-trips application packages through zip files. BuildPackage fills a package with metadata,
 * content added from a file, a string and bytes, an icon, a splash screen and a reference file,
 * then saves it with false. The tests load it back, alter its entries with ReplaceEntry, or edit
 * the reference source on disk. Each test gets its own temp folder, created in the constructor and
 * deleted with its contents in Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using TalroVel.CalreTo.Exceptions;
using TalroVel.CalreTo.Package;
using Xunit;

namespace TalroVel.Tests.CalreTo
{
	public class PackageFileTests : IDisposable
	{
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "calreto-test-" + Guid.NewGuid().ToString("N"));

		public PackageFileTests()
		{
			Directory.CreateDirectory(_dir);
		}

		public void Dispose()
		{
			Directory.Delete(_dir, true);
		}

		/// <summary>
		/// Writes a blank PNG of the given size; the loaded icon and splash sizes are checked
		/// against these numbers.
		/// </summary>
		private string Image(string name, int width, int height)
		{
			string file = Path.Combine(_dir, name);
			using (Bitmap bmp = new Bitmap(width, height))
			{
				bmp.Save(file, ImageFormat.Png);
			}
			return file;
		}

		private string Text(string name, string content)
		{
			string file = Path.Combine(_dir, name);
			File.WriteAllText(file, content);
			return file;
		}

		private string BuildPackage()
		{
			PackageFile package = new PackageFile();
			package.AppID = "app-1";
			package.AppName = "Inspections";
			package.AppPublisher = "Field Team";
			package.AppVersion = new AppVersion("2.1.0.5");
			package.NetServerClass = "Inspections.Server";
			package.AddFile(Text("index.html", "<html/>"), PackageFile.HYBRID_UI_PATH + "/index.html");
			package.AddFileFromString("var a = 1;", PackageFile.HYBRID_CODE_PATH + "/app.js");
			package.AddFileFromBytes(new byte[] { 1, 2, 3 }, PackageFile.MIFORMS_JSON_PATH + "/form.json");
			package.AddIcon(Image("icon.png", 32, 32), "icon32.png", false);
			package.AddSplashScreen(Image("splash.png", 64, 48), "splash.png", false);
			package.AddReferenceFile(Text("lookup.csv", "a,b"), PackageFile.MIFORMS_PATH + "/lookup.csv");

			// The out folder does not exist yet, so Save has to create it.
			string zip = Path.Combine(_dir, "out", "app.zip");
			package.Save(zip, false);
			return zip;
		}

		private void ReplaceEntry(string zip, string entryName, string content)
		{
			// Update mode lets an entry be deleted and a new one with the same name be created in
			// the same archive.
			using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Update))
			{
				ZipArchiveEntry old = archive.GetEntry(entryName);
				if (old != null)
				{
					old.Delete();
				}
				using (StreamWriter writer = new StreamWriter(archive.CreateEntry(entryName).Open()))
				{
					writer.Write(content);
				}
			}
		}

		[Fact]
		public void BuiltPackageSavesAndLoadsBack()
		{
			string zip = BuildPackage();

			PackageFile loaded = new PackageFile();
			// Loading with true returns ManifestUnvalidated for this package; loading with false,
			// at the end of this test, reports NoManifest.
			Assert.Equal(PackageFileValidationState.ManifestUnvalidated, loaded.Load(zip, true));

			Assert.Equal("app-1", loaded.AppID);
			Assert.Equal("Inspections", loaded.AppName);
			Assert.Equal("Field Team", loaded.AppPublisher);
			Assert.Equal("2.1.0.5", loaded.AppVersion.ToString());
			Assert.Equal("Inspections.Server", loaded.NetServerClass);
			Assert.Equal("1.0", loaded.PackageFormat.ToString());

			AppIcon icon = Assert.Single(loaded.Icons);
			Assert.Equal(new[] { 32, 32 }, new[] { icon.Width, icon.Height });
			// The icon is stored under appInfo/icons with the name given to AddIcon, and its size
			// is read from the image.
			Assert.Equal("appInfo/icons/icon32.png", icon.IconFile);
			AppSplashScreen splash = Assert.Single(loaded.SplashScreens);
			Assert.Equal(new[] { 64, 48 }, new[] { splash.Width, splash.Height });
			AppReferenceFile reference = Assert.Single(loaded.ReferenceFiles);
			// A reference file keeps the path of its source on disk, and UpdateReferenceFiles
			// copies from that path.
			Assert.Equal(Path.Combine(_dir, "lookup.csv"), reference.SourceFile);

			// The listing includes the generated appInfo.xml. GetFile returns a path on disk that
			// holds the entry's content.
			string[] files = loaded.GetFiles().OrderBy(f => f).ToArray();
			Assert.Equal(new[] {
				"appInfo/appInfo.xml", "appInfo/icons/icon32.png", "appInfo/splash/splash.png",
				"hybrid/js/app.js", "hybrid/ui/index.html", "miforms/json/form.json", "miforms/lookup.csv" }, files);
			Assert.Equal("var a = 1;", File.ReadAllText(loaded.GetFile("hybrid/js/app.js")));
			Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(loaded.GetFile("miforms/json/form.json")));

			Assert.Equal(PackageFileValidationState.NoManifest, new PackageFile().Load(zip, false));
		}

		[Fact]
		public void UpdateReferenceFilesCopiesChangedSources()
		{
			string zip = BuildPackage();
			PackageFile loaded = new PackageFile();
			loaded.Load(zip, true);

			File.WriteAllText(Path.Combine(_dir, "lookup.csv"), "a,b\n1,2");
			loaded.UpdateReferenceFiles();
			Assert.Equal("a,b\n1,2", File.ReadAllText(loaded.GetFile("miforms/lookup.csv")));

			File.Delete(Path.Combine(_dir, "lookup.csv"));
			// With the source deleted, updating throws.
			Assert.Throws<AppReferenceException>(() => loaded.UpdateReferenceFiles());
		}

		[Fact]
		public void ManifestSignedByAnotherKeyIsInvalid()
		{
			PackageFile package = new PackageFile();
			package.AddFileFromString("x", "hybrid/ui/index.html");
			// Saving with true fails for a package that holds only one file and no metadata.
			Assert.Throws<AppPackageFileException>(() => package.Save(Path.Combine(_dir, "signed.zip"), true));

			string zip = BuildPackage();
			XmlDocument manifest = new XmlDocument();
			XmlElement root = manifest.CreateElement("calreToManifest");
			manifest.AppendChild(root);
			// Each entry of the built zip is hashed with SHA-1 and signed with a 1024-bit key made
			// just for this test. The manifest is added afterwards, so it lists every entry except
			// itself.
			using (RSACryptoServiceProvider otherKey = new RSACryptoServiceProvider(1024))
			using (ZipArchive archive = ZipFile.OpenRead(zip))
			{
				foreach (ZipArchiveEntry entry in archive.Entries)
				{
					byte[] hash;
					using (Stream stream = entry.Open())
					using (SHA1 sha1 = SHA1.Create())
					{
						hash = sha1.ComputeHash(stream);
					}
					XmlElement file = manifest.CreateElement("file");
					root.AppendChild(file);
					file.AppendChild(manifest.CreateElement("name")).InnerText = entry.FullName;
					file.AppendChild(manifest.CreateElement("sha1Signature")).InnerText =
						Convert.ToBase64String(otherKey.SignHash(hash, CryptoConfig.MapNameToOID("SHA1")));
					file.AppendChild(manifest.CreateElement("dateValidated")).InnerText = "2024-01-02T03:04:05+00:00";
				}
			}
			ReplaceEntry(zip, "appInfo/build/manifest.xml", manifest.OuterXml);

			// With such a manifest present, loading reports it invalid rather than absent.
			Assert.Equal(PackageFileValidationState.InvalidManifest, new PackageFile().Load(zip, false));
		}

		[Fact]
		public void MalformedAppInfoIsRefusedBySchema()
		{
			string zip = BuildPackage();
			// The icon width is not a number, so the app info fails schema validation.
			ReplaceEntry(zip, "appInfo/appInfo.xml",
				"<calreTo><packageFormat>1.0</packageFormat><appId>a</appId><appName>n</appName>" +
				"<icons><icon width=\"wide\"><file>x.png</file></icon></icons></calreTo>");

			// The schema error comes wrapped twice: the outer package exception holds another,
			// which holds the validation exception.
			AppPackageFileException ex = Assert.Throws<AppPackageFileException>(() => new PackageFile().Load(zip, true));
			AppPackageFileException inner = Assert.IsType<AppPackageFileException>(ex.InnerException);
			Assert.IsType<System.Xml.Schema.XmlSchemaValidationException>(inner.InnerException);
		}
	}
}
