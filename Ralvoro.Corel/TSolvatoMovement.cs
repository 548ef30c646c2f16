/*
 * A single checker step from one point to another, with its color and a hit flag; a movement whose
 * color is SolvatoPlayerNone counts as empty.
 */
using Ralvoro.Types;

namespace Ralvoro.Corel
{
    public class TSolvatoMovement
    {
        public int      MoveFrom;
        public int      MoveTo;
        public bool     Strike;
        public Ralvoro.Types.TSolvatoPlayerColor  Color;


        /// <summary>
        /// Emptiness depends on color alone, so Clear is what frees a slot.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return (Color == TSolvatoPlayerColor.SolvatoPlayerNone);
            }
        }
        /// <summary>
        /// Uses mirrored numbering, so MoveFrom 1 and MoveTo 4 print "  &lt;24&gt; to &lt;21&gt;";
        /// any MoveTo above 24 prints as off.
        /// </summary>
        public override string ToString()
        {
            if (MoveTo > 24)
                return string.Format("  <{0:D2}> off", 25 - MoveFrom);
            else if (MoveFrom == 0)
                return string.Format("  <BAR> to <{0:D2}>{1}", 25 - MoveTo, (Strike == true) ? "*" : "");
            else
                return string.Format("  <{0:D2}> to <{1:D1}>{2}", 25 - MoveFrom, 25 - MoveTo, (Strike == true) ? "*" : "");
        }

        public TSolvatoMovement()
        {
            Clear();
        }

        public TSolvatoMovement(TSolvatoMovement aCopy)
        {
            MoveFrom      = aCopy.MoveFrom;
            MoveTo        = aCopy.MoveTo;
            Color         = aCopy.Color;
            Strike        = aCopy.Strike;
        }

        public TSolvatoMovement(int aMoveFrom, int aMoveTo, TSolvatoPlayerColor aColor, bool aStrike)
        {
            MoveFrom      = aMoveFrom;
            MoveTo        = aMoveTo;
            Color         = aColor;
            Strike        = aStrike;
        }

        public TSolvatoMovement Clone()
        {
            return new TSolvatoMovement(MoveFrom, MoveTo, Color, Strike);
        }

        /// <summary>
        /// Strike is not compared.
        /// </summary>
        public bool Equal(TSolvatoMovement aCopy)
        {
            return ((aCopy.MoveTo == MoveTo)&&(aCopy.MoveFrom == MoveFrom)&&(aCopy.Color == Color));
        }

		public static bool Equal(TSolvatoMovement aFirst, TSolvatoMovement aSecond)
		{
			// Equal when both references are the same, both null included, or when the first is
			// non-null and matches.
			return ((aFirst == aSecond) ||((aFirst != null)&&(aFirst.Equal(aSecond))));
		}

        internal void Clear()
        {
            MoveFrom = 0;
            MoveTo   = 0;
            Color  = TSolvatoPlayerColor.SolvatoPlayerNone;
            Strike   = false;
        }
    }
}
