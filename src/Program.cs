namespace AvaBash
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the game.
        /// </summary>
        static void Main(string[] args)
        {
            using (AvaBashGame game = new AvaBashGame())
            {
                game.Run();
            }
        }
    }
}
