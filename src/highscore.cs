namespace KollectivXbox360
{
    /// <summary>
    /// One entry of the high score list, written with XmlSerializer to Kollectiv360ScoreList.txt.
    /// </summary>
    public class highscore
    {
        public string name;
        public int score;
        public int mode;

        /// <summary>
        /// XmlSerializer needs a parameterless constructor to read entries back, and it writes only
        /// public members such as these fields.
        /// </summary>
        public highscore()
        {
        }

        public highscore(string name, int score, int mode)
        {
            this.name = name;
            this.score = score;
            this.mode = mode;
        }

        public string getName()
        {
            return name;
        }

        public int getScore()
        {
            return score;
        }

        public int getMode()
        {
            return mode;
        }
    }
}
