/*
 * Holds an integer grid of up to three dimensions in one flat array, and builds a two-dimensional
 * grid from CSV text. The indexer maps (i, j, k) to i + j*sizex + k*sizex*sizey, returns -1 and
 * ignores writes outside the bounds. from_file reads the stream through CSV, taking each data row
 * as a y index and each field as an x index.
 */
using System.IO;

namespace EVVOVIA
{
    public class Table
    {
        public int sizex;
        public int sizey;
        public int sizez;

        /// <summary>
        /// With the parameterless constructor the sizes stay 0, so every read gives -1.
        /// </summary>
        public int[] data = new int[0];

        public Table() { }
        
        public Table(int size)
        {
            this.data = new int[size];
            this.sizex = size;
            this.sizey = 1;
            this.sizez = 1;
        }

        public Table(int sizex, int sizey)
        {
            this.data = new int[sizex*sizey];
            this.sizex = sizex;
            this.sizey = sizey;
            this.sizez = 1;
        }

        public Table(int sizex, int sizey, int sizez)
        {
            this.data = new int[sizex*sizey*sizez];
            this.sizex = sizex;
            this.sizey = sizey;
            this.sizez = sizez;
        }

        /// <summary>
        /// Example: with sizex 4 and sizey 3, [1,2,1] reads data[1 + 8 + 12] = data[21].
        /// </summary>
        public int this[int i, int j, int k]
        {
            get { 
                if (i >= 0 && j >= 0 && k >= 0 && i < this.sizex && j < this.sizey && k < this.sizez)
                    return data[i + j * sizex + k * (sizey * sizex)];
                else
                    return -1;
            }
            set {
                if (i >= 0 && j >= 0 && k >= 0 && i < this.sizex && j < this.sizey && k < this.sizez)
                {
                    data[i + j * sizex + k * (sizey * sizex)] = value;
                }
            }
        }

        public static Table from_file(Stream stream)
        {
            // Disposing the reader also closes the passed stream.
            using (StreamReader reader = new StreamReader(stream))
            {
                CSV csv_file = new CSV(reader);
                // sizez becomes 1, so only k = 0 is in range.
                Table table = new Table(csv_file.sizex, csv_file.sizey);

                for (int x = 0; x < csv_file.sizex; x++)
                {
                    for (int y = 0; y < csv_file.sizey; y++)
                    {
                        int val = 0;
                        // Cells that fail to parse, or that a shorter row lacks, leave val at 0.
                        int.TryParse(x < csv_file.data[y].Length ? csv_file.data[y][x] : null, out val);
                        table[x,y,0] = val;
                    }
                }
                return table;
            }

        }
    }
}
