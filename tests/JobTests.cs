using Xunit;

// The engine state is static: one test at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class JobTests
{
	[Fact]
	public void Speed_rises_while_accelerating ()
	{
		Scene scene = new Scene (0, 1, 1);
		scene.Step (300, "UpArrow");
		Assert.True (scene.player.player_speed > 15);
		Assert.True (scene.player.transform.position.z > 0);
	}
}
