namespace Ralvoro.Corel
{
    using Ralvoro.Types;

    internal partial class TSolvatoCheckerPosition
    {
        public int Count;
        public TSolvatoPlayerColor Color;

        /// <summary>
        /// Copies into the argument; this instance is left unchanged.
        /// </summary>
        public void Clone(TSolvatoCheckerPosition ACheckerPosition)
        {
            ACheckerPosition.Count = this.Count;
            ACheckerPosition.Color = this.Color;
        }

        public void Set(int ACount, TSolvatoPlayerColor AColor)
        {
            this.Count = ACount;
            this.Color = AColor;
        }
    }
}
