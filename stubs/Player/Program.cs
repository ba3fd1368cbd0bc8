// Stand-in for Unity's player.
static class Program { static void Main() { } }
