/*
 * Converts a row range of a CSV text asset into the ScriptLines of a target DialogueScript, run
 * from an editor context-menu command. Convert takes lines StartLine to EndLineIncl and splits
 * each into fields with a small quote-aware parser. It then reads the timestamp, actor and text
 * from fields 2 to 4 of every row. The Output asset's ScriptLines list is replaced as a whole, and
 * its VO clip is left unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenroVio
{
    [CreateAssetMenu(fileName = "DialogueScriptFactory", menuName = "SO/DialogueScriptFactory")]
    public class DialogueScriptFactory : ScriptableObject
    {
        [SerializeField] private TextAsset inputCSV;
        [SerializeField] private DialogueScript Output;

        [Header("Per XLS numbering")]
        [SerializeField] private int StartLine;
        [SerializeField] private int EndLineIncl;


        [ContextMenu("Convert")]
        private void Convert()
        {
            Debug.Log("convert");

            string[] lines = inputCSV.text.Split('\n');
            List<string> takenLines = new List<string>();
            // StartLine is 1-based like spreadsheet row numbers and EndLineIncl is inclusive:
            // StartLine 3 with EndLineIncl 5 takes array indices 2, 3 and 4.
            for (int i = StartLine - 1; i < EndLineIncl; i++)
            {
                takenLines.Add(lines[i]);
            }

            List<List<string>> gridRows = new List<List<string>>();
            foreach (string line in takenLines)
            {
                Debug.Log("Line " + gridRows.Count + " >>" + line);
                string remainingLine = line;
                List<string> gridRow = new List<string>();
                // The loop stops once the remainder is empty, so a trailing comma adds no empty
                // last field: a,b, gives two fields.
                while (remainingLine.Length != 0)
                {
                    //Quotes (amount not regulated)
                    if (remainingLine[0] == '"')
                    {
                        // A quoted field ends at the next quote, so commas inside it stay in the
                        // text: "Hi, you",Ava yields Hi, you and leaves Ava.
                        remainingLine = remainingLine.Remove(0, 1);
                        //Until the associated closing is found, split in what the substring going until that closing tag
                        gridRow.Add(remainingLine.Substring(0, remainingLine.IndexOf('"')));
                        //Remove the string until the closing tag, and first comma (none after the last field)
                        remainingLine = remainingLine.Remove(0, System.Math.Min(remainingLine.IndexOf('"') + 2, remainingLine.Length));
                        Debug.Log("Grid square filled with quotes, " + gridRow[gridRow.Count - 1]);
                    }
                    //No Quotes
                    else
                    {
                        //end of grid square, fill and cut substring and cut off comma
                        if (remainingLine.IndexOf(',') != -1)
                        {
                            gridRow.Add(remainingLine.Substring(0, remainingLine.IndexOf(',')));
                            remainingLine = remainingLine.Remove(0, remainingLine.IndexOf(',') + 1);
                        }
                        //end of line
                        else
                        {
                            gridRow.Add(remainingLine);
                            remainingLine = string.Empty;
                        }
                        Debug.Log("Grid square filled without quotes, " + gridRow[gridRow.Count - 1]);
                    }
                }
                gridRows.Add(gridRow);
            }

            Output.ScriptLines = new List<ScriptLine>();
            foreach (List<string> gridRow in gridRows)
            {
                ScriptLine newLine = new ScriptLine();
                // Columns 0 and 1 are skipped, and the actor cell must spell a ScriptActor member
                // exactly or Enum.Parse throws.
                newLine.Timestamp = float.Parse(gridRow[2]);
                newLine.Actor = (ScriptLine.ScriptActor)System.Enum.Parse(typeof(ScriptLine.ScriptActor), gridRow[3]);
                newLine.Line = gridRow[4];
                Output.ScriptLines.Add(newLine);
            }
        }
    }
}
