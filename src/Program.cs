namespace KollectivXbox360
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the game.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game once Run returns.
            using (KollectivGame game = new KollectivGame())
            {
                game.Run();
            }
        }
    }
}
