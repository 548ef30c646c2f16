using System;
using System.IO;
using Ralvoro.Interfaces;

namespace Ralvoro.Corel
{

    /// <summary>
    /// Class for a list of datagrams with history of the match.
    /// </summary>
    public class TSolvatoDatagramList : ISolvatoSerializableObject
    {
        private System.Collections.ArrayList FDatagramList = new System.Collections.ArrayList();
        private string FMatchGuidString;
		
		/// <summary>
        /// Class for a list of datagrams.
        /// </summary>
		public TSolvatoDatagramList()
		{
		}

        /// <summary>
        /// Add a datagram to the list.
        /// </summary>
        /// <param name="datagram">Datagram to add.</param>
        public void AddDatagram(TSolvatoDatagram datagram)
        {
            // The text form is stored rather than the object, so later changes to the datagram do
            // not alter the history.
            FDatagramList.Add(datagram.ToString());
        }

        /// <summary>
        /// Count the datagrams in the list.
        /// </summary>
        /// <returns>Number of datagrams in the list.</returns>
        public int DatagramCount
        {
            get
            {
                return (FDatagramList.Count);
            }
		}

        /// <summary>
        /// Get a datagram by its index.
        /// </summary>
        public string this[int index]
        {
            get
            {
                return (FDatagramList[index] as string);
            }
		}

        /// <summary>
        /// Empty the datagram list.
        /// </summary>
        public void NewGame()
        {
            // Only the datagrams are cleared; the match Guid is kept.
            FDatagramList.Clear();
		}

        /// <summary>
        /// New match. Remember its Guid.
        /// </summary>
        /// <param name="aMatchGuidString">String presentation of the match Guid.</param>
        public void NewMatch(String aMatchGuidString)
        {
            FMatchGuidString = aMatchGuidString;
        }

        public void EndGame()
        {
            FDatagramList.Clear();
        }

        /// <summary>
        /// Restore a serialized datagram list of a match.
        /// </summary>
        /// <param name="aMatchGuidString">String presentation of the Guid of the match.</param>
        /// <returns>Number of restored datagrams.</returns>
        public int RestoreDatagramList(String aMatchGuidString)
        {
            FMatchGuidString = aMatchGuidString;
            // The list is cleared even when no file exists, so in that case the method returns 0
            // and any earlier history is gone.
            FDatagramList.Clear();
            String fn = TSolvatoConst.GetDatagramFileName(aMatchGuidString);
            if (File.Exists(fn))
            {
                using (StreamReader sr = new StreamReader(fn))
                {
                    String s;
                    while ((s = sr.ReadLine()) != null)
                    {
                        // Each line of the file is kept as one entry, without parsing.
                        this.FDatagramList.Add(s);
                    }
                }
            }
            return (FDatagramList.Count);
        }

        /// <summary>
        /// Serialize to binary format.
        /// </summary>
        /// <param name="writer">BinaryWriter object.</param>
        public void Serialize(BinaryWriter writer)
        {
            // Entries are joined with no separator. This relies on each datagram carrying its own
            // STX/ETX framing so Deserialize can split them again by parsing.
            String res = "";
            for (int i = 0; i < FDatagramList.Count; i++)
            {
                res += FDatagramList[i].ToString();
            }

            // The Guid is written first, then the datagram text; Deserialize reads them in this
            // same order.
            writer.Write(FMatchGuidString.ToString());
            writer.Write(res);
        }

        /// <summary>
        /// Deserialize from binary format.
        /// </summary>
        /// <param name="reader">Binary reader.</param>
        public void Deserialize(BinaryReader reader)
        {
            TSolvatoDatagram datagram;

            String fn = reader.ReadString();
            FMatchGuidString = fn;
            fn = reader.ReadString();
            FDatagramList.Clear();
            // Each successful ParseDatagramm call consumes its datagram from the front of fn.
            while (fn.Length > 0)
            {
                try
                {
                    datagram = TSolvatoDatagram.ParseDatagramm(ref fn);
                }
                catch (Exception)
                {
                    // A datagram that fails to parse is left out of the restored list.
                    datagram = null;
                }
                if (datagram != null)
                {
                    // Parsed datagrams are stored again through ToString, so the stored text is in
                    // the form that ToString writes.
                    FDatagramList.Add(datagram.ToString());
                }
            }
        }

    } // class TSolvatoDatagramList



} // namespace Ralvoro.Corel
