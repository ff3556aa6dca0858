/*
 * Checks the ConfigService singleton against the temporary settings folder that TestEnvironment
 * sets up. The tests cover settings that round-trip through the file, array configurations read
 * from a fresh library folder, and a saved user setting laid over a configuration's defaults only
 * on request. All tests share one singleton and one settings file, and each library test points
 * LibraryPath at its own new folder.
 */
using System.IO;
using System.Linq;
using TACLibrary.Config;
using Xunit;

namespace TACLibrary.Tests
{
	public class ConfigServiceTests
	{
		private const string ArrayType = "SampleGene-1_0";

		[Fact]
		public void SettingsAreWrittenToTheSettingsFileAndReadBack()
		{
			var config = ConfigService.Instance;
			// These tests never write the Unused section, so the lookup is null and the bool
			// getter falls back to its default of true.
			Assert.Null(config.GetConfigValue("ProxyAddress", "Unused"));
			Assert.True(config.GetConfigValueBool("ProxyEnable", "Unused", true));

			config.SetConfigValue("ProxyEnable", true, "Proxy");
			config.SetConfigValue("ProxyAddress", "proxy.example", "Proxy");
			config.SetConfigValue("NetAffxPassword", Utils.Encrypt("secret"), "NetAffx");

			Assert.True(config.GetConfigValueBool("ProxyEnable", "Proxy", false));
			Assert.Equal("proxy.example", config.GetConfigValue("ProxyAddress", "Proxy"));
			var stored = config.GetConfigValue("NetAffxPassword", "NetAffx");
			Assert.NotEqual("secret", stored);
			// Each Encrypt draws a fresh IV, so a second encryption differs from the stored value,
			// and only Decrypt recovers the plain text.
			Assert.NotEqual(Utils.Encrypt("secret"), stored);
			Assert.Equal("secret", Utils.Decrypt(stored));
			// Reading the file shows that the values reached disk and that the password is kept
			// only in encrypted form.
			var file = File.ReadAllText(Path.Combine(TestEnvironment.Folder, "TAC", "TAC.settings.xml"));
			Assert.Contains("proxy.example", file);
			Assert.DoesNotContain("secret", file);
		}

		[Fact]
		public void InstalledArrayTypesAreReadFromTheLibraryFolder()
		{
			// The fresh library holds just this one file, so Single finds exactly one
			// configuration.
			TestEnvironment.NewLibrary(ArrayType + ".tac_array_config");

			var config = ConfigService.Instance.GetInstalledArrayConfigs().Single();

			Assert.Equal(ArrayType, config.ArrayType);
			var version = config.Versions.Single();
			Assert.Equal("r1", version.Version);
			Assert.Equal(3, version.LibraryFiles.Count);
			Assert.True(version.ProbesetSummarize.HasDABG());
			Assert.Equal("gene.chp", version.ProbesetSummarize.Methods[0].ChpFileSuffix);
			Assert.Equal("0.7", version.GetPosNegAUCThreshold().Value2);
			var pValue = config.AlgorithmSetting.Parameters["p_value"];
			Assert.Equal("0.05", pValue.CurrentValue);
			Assert.Equal(1f, pValue.Max);
			Assert.False(config.AlgorithmSetting.Parameters["seed"].Editable);
			var list = (TACAlgorithmParameter_List)config.AlgorithmSetting.Parameters["p_value_type"];
			Assert.Equal("anova", list.Options[0].Item2);
			// There is no configuration file for this type, so null comes back before any user
			// setting is looked at.
			Assert.Null(ConfigService.Instance.GetArrayConfig("Missing-1_0", true));
		}

		[Fact]
		public void SavedUserSettingIsLaidOverTheDefaultsOnlyWhenAsked()
		{
			var library = TestEnvironment.NewLibrary(ArrayType + ".tac_array_config");
			var setting = ConfigService.Instance.GetArrayConfig(ArrayType, true).AlgorithmSetting.Clone();
			setting.Parameters["p_value"].CurrentValue = "0.01";
			setting.Parameters["p_value_type"].CurrentValue = "anova";
			// Written under the name GetArrayConfig looks for beside the configuration file.
			using (var stream = File.Create(Path.Combine(library, ArrayType + ".user.algorithm_setting")))
			{
				setting.Save(stream);
			}

			var user = ConfigService.Instance.GetArrayConfig(ArrayType, true).AlgorithmSetting.Parameters;
			Assert.Equal("0.01", user["p_value"].CurrentValue);
			// The overlay replaces only CurrentValue; DefaultValue and the list options still come
			// from the configuration file.
			Assert.Equal("0.05", user["p_value"].DefaultValue);
			Assert.Equal("anova", user["p_value_type"].CurrentValue);
			Assert.Equal(2, ((TACAlgorithmParameter_List)user["p_value_type"]).Options.Count);
			// Passing false skips the user file, so the configuration's own 0.05 remains.
			Assert.Equal("0.05", ConfigService.Instance.GetArrayConfig(ArrayType, false).AlgorithmSetting.Parameters["p_value"].CurrentValue);
		}
	}
}
