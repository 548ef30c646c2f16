namespace Ralvoro.Corel
{
    using Ralvoro.Types;

    internal abstract class TSolvatoBoardPositionBase
    {
        /// <summary>
        /// The array has IndicatorsHalfCount slots, and the loops below treat that as 26: slot 0
        /// and slot 25 are the ends, slots 1 to 24 are the points.
        /// </summary>
        protected TSolvatoCheckerPosition[] FPositions = new TSolvatoCheckerPosition[TSolvatoConst.IndicatorsHalfCount];
        protected bool FReflect;

        protected void AfirmativeReflect()
        {
            // This swaps slot i with slot (IndicatorsHalfCount - 1 - i). With 26 slots, i = 0
            // swaps with 25, so the whole array is reversed, including both end slots.
            for (int i = 0; i <= 12; i++)
            {
                TSolvatoCheckerPosition checkerPosition = this.FPositions[i];
                this.FPositions[i] = this.FPositions[(TSolvatoConst.IndicatorsHalfCount - 1) - i];
                this.FPositions[(TSolvatoConst.IndicatorsHalfCount - 1) - i] = checkerPosition;
            }
        }

        private int GetHalfCount(TSolvatoPlayerColor aPlayerId)
        {
            if (this.FPositions[0].Color == aPlayerId)
            {
                return this.FPositions[0].Count;
            }
            return 0;
        }

        /// <summary>
        /// Maps a player-relative position to an array slot. Only the home player is remapped, and
        /// only when FReflect is set. For example, position 0 maps to 25, 5 maps to 17, and 20 maps
        /// to 8.
        /// </summary>
        protected virtual int GetIndexByPlayerColor(int aPos, TSolvatoPlayerColor aPlayerId)
        {
            if ((aPlayerId == TSolvatoPlayerColor.dsHome) && this.FReflect)
            {
                if (aPos == 0)
                {
                    return 25;
                }
                if (aPos < 13)
                {
                    return (aPos + 12);
                }
                return (aPos - 12);
            }
            return aPos;
        }

        /// <summary>
        /// Unlike AfirmativeReflect, this swaps only points 1..24 (i with 25 - i). Slots 0 and 25
        /// stay where they are.
        /// </summary>
        protected void ReflectState()
        {
            int count;
            TSolvatoPlayerColor color;
            for (int i = 1; i <= 12; i++)
            {
                count = this.FPositions[i].Count;
                color = this.FPositions[i].Color;
                this.FPositions[i].Count = this.FPositions[25 - i].Count;
                this.FPositions[i].Color = this.FPositions[25 - i].Color;
                this.FPositions[25 - i].Count = count;
                this.FPositions[25 - i].Color = color;
            }
        }
    }
}
