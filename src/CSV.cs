/*
 * Reads a stream line by line to its end, keeping both the raw lines and their comma-split fields.
 * sizey records the line count and sizex the field count of the widest row. Rows keep their own
 * lengths, and an empty line yields one empty field. The reader is not closed here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class CSV
{
    public string[] rawdata;
    public string[][] data;
    public int sizex;
    public int sizey;


    public CSV(System.IO.StreamReader tr)
    {
        List<string[]> tempdata = new List<string[]>();
        List<string> tempraw = new List<string>();

        sizex = 0;
        sizey = 0;

        string line = "";

        while (!tr.EndOfStream)
        {
            line = tr.ReadLine();

            sizey++;

            string[] values = line.Split(',');

            tempraw.Add(line);
            tempdata.Add(values);
            if (sizex < values.Length)
            {
                sizex = values.Length;
            }
        }

        rawdata = tempraw.ToArray();
        data = tempdata.ToArray();
    }
}
