using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void TheHostLoadsSceneZeroAndShowsIt()
		{
			string output = new Play().Run("screen");
			Assert.Contains("OBBSceneLoader <OBBSceneLoader>", output);
		}
	}
}
