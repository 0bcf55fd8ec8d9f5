// The menus' choices for a run.
public class GameController
{
	public int bikeSelected;
	int game_mode = 1;

	public int GetGameMode ()
	{
		return game_mode;
	}

	public void SetGameMode (int mode)
	{
		game_mode = mode;
	}
}
