/*
 * Checks the Utils helpers: CHP suffix to analysis type, English number parsing, pass-through of
 * empty values in encryption, the ASCII check, and MD5 checksums.
 */
using System.IO;
using Xunit;

namespace TACLibrary.Tests
{
	public class UtilsTests
	{
		[Theory]
		[InlineData("gene.chp", AnalysisType.GeneT)]
		[InlineData(".exon.chp", AnalysisType.Exon)]
		[InlineData("METH.CHP", AnalysisType.Methylation)]
		[InlineData("splice.chp", AnalysisType.Splicing)]
		public void ChpFileSuffixGivesItsAnalysisType(string suffix, AnalysisType analysisType)
		{
			Assert.Equal(new[] { analysisType }, Utils.GetSupportedAnalysisTypes(Utils.GetChpFileType(suffix)));
		}

		[Fact]
		public void UnknownChpFileSuffixSupportsNoAnalysis()
		{
			// dabg.chp is not in the suffix table.
			Assert.Equal(ChpFileType.Unknown, Utils.GetChpFileType("dabg.chp"));
			Assert.Empty(Utils.GetSupportedAnalysisTypes(ChpFileType.Unknown));
		}

		[Fact]
		public void NumbersAreParsedInEnglishAndRejectedOtherwise()
		{
			Assert.Equal(0.05f, Utils.ParseFloat_EN("0.05"));
			Assert.Null(Utils.ParseFloat_EN("abc"));
			Assert.Null(Utils.ParseFloat_EN(null));
			Assert.Equal(42, Utils.ParseInt_EN("42"));
			// The Integer style rejects a decimal point.
			Assert.Null(Utils.ParseInt_EN("4.2"));
		}

		[Fact]
		public void EncryptionKeepsEmptyValues()
		{
			// Both calls return before any cipher is created, so no key file is read or written.
			Assert.Null(Utils.Encrypt(null));
			Assert.Equal("", Utils.Decrypt(""));
		}

		[Fact]
		public void NonAsciiCharacterIsReported()
		{
			char illegal;
			Assert.True(Utils.IsASCIIString("/home/tac/Library", out illegal));
			Assert.False(Utils.IsASCIIString("/home/tác/Library", out illegal));
			Assert.Equal('á', illegal);
		}

		[Fact]
		public void CheckSumIsMd5OfTheFileOrNullWhenMissing()
		{
			var path = Path.Combine(Path.GetTempPath(), "tac-checksum.txt");
			File.WriteAllText(path, "abc");
			// The expected value is the lowercase hex MD5 of the three bytes abc, and a missing
			// file gives null instead of an exception.
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utils.GetFileCheckSum(path));
			Assert.Null(Utils.GetFileCheckSum(path + ".missing"));
		}
	}
}
