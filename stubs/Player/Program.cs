// Stand-in for Unity's player: starts the game at the main menu and reads commands from standard input.
using System;

static class Program
{
	private static void Main() => new Player.Session(Console.Out).Run(Console.In);
}
