/*
 * Builds logger update archives, each a small descriptor in the datalog configuration format plus
 * payload files, packed as a bzip2-compressed tar. CreateDluaKeyFile writes a descriptor naming
 * the key file and its MD5 into the temp folder, archives the descriptor together with the key
 * file, and then deletes the descriptor. WriteDluOpenAbkFwFile writes the same kind of descriptor
 * for a firmware update file, adding subtype and version.
 */
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Tar;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace EldeLio
{
	public class DluaCreation
	{
		public static void CreateDluaKeyFile(string fileNamePath, string keyFileNamePath)
		{
			// Create dlu file
			string dluFileFileNamePath = Path.GetTempPath() + "datalog.dlu";
			string keyFileMd5Sum = CreateMd5Sum(keyFileNamePath);
			string keyFileFileName = Path.GetFileName(keyFileNamePath);
			WriteDluKeyFile(dluFileFileNamePath, keyFileFileName, keyFileMd5Sum);
			// Create dlua
			string[] tarFileNamePaths = new[] { dluFileFileNamePath, keyFileNamePath };
			CreateDluaFile(fileNamePath, tarFileNamePaths);
			// cleanup
			File.Delete(dluFileFileNamePath);
		}

		public static void WriteDluKeyFile(string fileNamePath, string keyFileName, string md5Sum)
		{
			using (FileWriter writer = new FileWriter(fileNamePath))
			{
				DatalogConfigurationWriter iw = new DatalogConfigurationWriter(writer);
				iw.WriteOpenTag("dlupdate");
				iw.WriteOpenTag("encryptionkeys");
				iw.WriteOpenTag("cfgkey");
				iw.WriteParameter("filename", keyFileName, DatalogParameterType.StringWithoutInvComma);
				iw.WriteParameter("md5sum", md5Sum, DatalogParameterType.StringWithoutInvComma);
				iw.WriteCloseTag("cfgkey");
				iw.WriteCloseTag("encryptionkeys");
				iw.WriteCloseTag("dlupdate");
			}
		}

		public static void WriteDluOpenAbkFwFile(string fileNamePath, string updateFileName, string versionNumber, string type, string md5Sum)
		{
			using (FileWriter writer = new FileWriter(fileNamePath))
			{
				DatalogConfigurationWriter iw = new DatalogConfigurationWriter(writer);
				iw.WriteOpenTag("dlupdate");
				iw.WriteOpenTag("updatefiles");
				iw.WriteOpenTag("openabk");
				iw.WriteParameter("subtype", type, DatalogParameterType.StringWithoutInvComma);
				iw.WriteParameter("version", versionNumber, DatalogParameterType.StringWithoutInvComma);
				iw.WriteParameter("filename", updateFileName, DatalogParameterType.StringWithoutInvComma);
				iw.WriteParameter("md5sum", md5Sum, DatalogParameterType.StringWithoutInvComma);
				iw.WriteCloseTag("openabk");
				iw.WriteCloseTag("updatefiles");
				iw.WriteCloseTag("dlupdate");
			}
		}

		public static string CreateMd5Sum(string fileNamePath)
		{
			MD5 md5 = new MD5CryptoServiceProvider();
			FileStream fs = File.Open(fileNamePath, FileMode.Open);
			// Each hash byte becomes two lowercase hex digits, so the 16-byte MD5 gives 32
			// characters. For example, bytes 0x0a and 0xff give "0aff".
			string md5SumString = md5.ComputeHash(fs).Aggregate(string.Empty, (current, md5Byte) => current + string.Format("{0:x2}", md5Byte));
			fs.Close();
			return md5SumString;
		}

		public static void CreateDluaFile(string dluaFileNamePath, string[] tarFileNamePaths)
		{
			// .datalog.tar.bz
			using (FileStream fileStream = File.Create(dluaFileNamePath))
			{
				// bz2 layer
				using (BZip2OutputStream bzipOutputStream = new BZip2OutputStream(fileStream))
				{
					// tar layer
					using (TarArchive tarArchive = TarArchive.CreateOutputTarArchive(bzipOutputStream))
					{
						foreach (String tarFile in tarFileNamePaths)
						{
							// paths are not stored, only file names
							String fileNamePath = tarFile;
							// The archive root is set per file to its directory, using forward
							// slashes and no trailing slash. For example, C:\a.key has directory
							// C:\, which becomes C:/ and then C:.
							String pathName = Path.GetDirectoryName(fileNamePath);
							if (pathName != null)
							{
								pathName = pathName.Replace('\\', '/');
								if (pathName.EndsWith("/"))
								{
									pathName = pathName.Remove(pathName.Length - 1);
								}
								tarArchive.RootPath = pathName;
							}
							else
							{
								// A null directory, as for a root path, leaves an empty root.
								tarArchive.RootPath = "";
							}
							fileNamePath = fileNamePath.Replace('\\', '/');
							// Entries are named by file name alone, so two inputs with the same
							// file name produce two entries with the same name.
							TarEntry tarEntry = TarEntry.CreateEntryFromFile(fileNamePath);
							if (tarEntry != null)
							{
								// SharpZipLib first strips the current directory from the name, which the RootPath then no longer matches
								tarEntry.Name = Path.GetFileName(fileNamePath);
								tarArchive.WriteEntry(tarEntry, true);
							}
						}
					}
				}
			}
		}
	}
}
