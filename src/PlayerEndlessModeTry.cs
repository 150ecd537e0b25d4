/*
 * Serializable record of one endless-mode run: its index, score, world id and character id.
 */
using System;

[Serializable]
public class PlayerEndlessModeTry
{
	public int index;

	public int score;

	public int worldId;

	public int characterId;
}
