/*
 * Checks the dictionary scene: the padded upper-case query " APPLE " is trimmed and matched in
 * lower case, filling word, phonetics, explanation and both sentences, while an empty query sent
 * with Return shows the not-found tip and hides pWord.
 */
using Xunit;

public class DictTests
{
	[Fact]
	public void FindsAWordInAnotherCaseAndSaysNotFoundForAnEmptySearch()
	{
		using (World w = new World()) {
			w.Run("scene dict", "set iWord  APPLE ", "click bSearch");
			Assert.Equal("apple", World.Text("tWord"));
			Assert.StartsWith("[", World.Text("tIpa"));
			Assert.NotEqual(string.Empty, World.Text("tExplain"));
			Assert.Contains("apple", World.Text("tSen1"));
			Assert.NotEqual(string.Empty, World.Text("tSen2"));
			Assert.True(World.Shown("pWord"));

			w.Run("set iWord ", "key Return");
			Assert.Equal("没有找到", World.Text("tTip"));
			Assert.False(World.Shown("pWord"));
			Assert.Empty(UnityEngine.Host.Exceptions);
		}
	}
}
