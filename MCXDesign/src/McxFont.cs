/*
 * Renders text as monochrome bitmaps from a packed font file and a text file listing the
 * characters it holds. LoadFont must run first to fill the byte buffer, the character list and the
 * sub font count. Each character of a string is looked up by its position in the list, and its
 * glyph is decoded from the chosen sub font. The glyphs are then laid side by side in one array,
 * which DrawPixel paints onto a Graphics surface.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MCXDesign
{
    public class MCXFont
    {
        /// <summary>
        /// Stays empty until a load succeeds; with MaxSubFont at 0, every lookup returns a 0 by 0
        /// bitmap before the buffer is read.
        /// </summary>
        private byte[] FontBin = new byte[0];
        private String FontDef = "";

        // Font.bin structure ,Size=(6+n*2+(Char X Size)*CharCount+...)
        // MaxSubFont        (Int16)
        // SubFont1(n*2)     (Int16 0~255 N=MaxSubFont , 256~511 Scale A , 512~767 SCALE B)
        // X_Size            (byte)
        // Y_Size            (byte)
        // StartChar         (byte)
        // EndChar           (byte)
        // CharData          (App((x_Size+8) bit/8)*y_size*(1+EndChar-StartChar))
        // SubFont2(n*2)     (Int16)

        private int MaxSubFont;
        /// <summary>
        /// LoadFontInfo sets these for the current sub font, and GetStringBitmap reuses them after
        /// its glyph lookups.
        /// </summary>
        private int SubFontOffset;
        private int Width;
        private int Height;
        private int MaxChar;
        private int StartChar;

        public int LoadFont(string cFontBin, string cFontDef)
        {
            try
            {
                int nError = 0;

                if (File.Exists(cFontBin))
                {
                    FontBin = File.ReadAllBytes(cFontBin);

                    // A file whose byte at index 3 is not 2 is rejected with -3.
                    if (FontBin[3] != 2)
                    {
                        nError = -3;
                    }
                }
                else
                {
                    nError = -2;
                }

                if (nError == 0)
                {
                    // The sub font count is a big-endian 16-bit value at bytes 4 and 5.
                    MaxSubFont = (FontBin[4] << 8) + FontBin[5];

                    if (File.Exists(cFontDef))
                    {
                        FontDef = File.ReadAllText(cFontDef);
                    }
                    else
                    {
                        nError = -1;
                    }
                }

                // On any failure the font is cleared, so later lookups find no characters and the
                // method returns the error code; it returns 1 only when both files load.
                if (nError != 0)
                {
                    FontBin = new byte[0];
                    FontDef = "";
                    MaxSubFont = 0;

                    return nError;
                }
            }
            catch
            {
                FontBin = new byte[0];
                FontDef = "";
                MaxSubFont = 0;

                // Any exception, such as a file too short for the index reads, returns 0 rather
                // than a negative code.
                return 0;

            }

            return 1;
        }


        // font下載為 font2 (size:16 x 64 Byte)
        public byte[,] GetStringBitmap(string cText, int iSubFont)
        {
            List<byte[,]> lstBitmap = new List<byte[,]>();
            // With an empty string nothing is looked up, so the result size comes from Width and
            // Height left by an earlier call.
            for (int n = 0; n < cText.Length; n++)
            {
                lstBitmap.Add(GetCharBitmap(cText[n], iSubFont));
            }

            // 根據碼數加總  = 14 *碼數
            byte[,] bitmap = new byte[Width * cText.Length, Height];

            // Glyph n fills columns n*Width onward; for Width 8, the third character (n=2) starts
            // at column 16.
            for (int n = 0; n < lstBitmap.Count; n++)
            {
                for (int x = 0; x < Width; x++)
                {
                    for (int y = 0; y < Height; y++)
                    {
                        bitmap[x + n * Width, y] = lstBitmap[n][x, y];
                    }
                }

            }


            return bitmap;

        }
        public byte[,] GetCharBitmap(char cChar, int iSubFont)
        {
            // The character's first position in the definition text is its glyph ID; a character
            // not in the text gives -1 and so a blank glyph.
            int nID = FontDef.IndexOf(cChar);

            return GetCharByIdBitmap(nID, iSubFont);
        }

        /// <summary>
        /// 依照碼數iCharID 顯示字型 iSubFont fontSet
        /// </summary>
        /// <param name="iCharID">碼數 例如 A=32</param>
        /// <param name="iSubFont">字型set 例如:LED:8x16 FontScale1:0 ,FontScale2:256 FontScale3:512 </param>
        /// <returns></returns>
        public byte[,] GetCharByIdBitmap(int iCharID, int iSubFont)
        {
            // An out-of-range sub font returns a 0 by 0 bitmap, and Width and Height become 0 so a
            // string of it is 0 by 0 too.
            if (iSubFont >= MaxSubFont) // 檢查是否小於 MaxSubFont
            {
                Width = Height = 0;
                return new byte[0, 0];
            }
            // Must come before the allocation, since it sets Width, Height and MaxChar for this
            // sub font.
            LoadFontInfo(iSubFont);
            byte[,] bitmap = new byte[Width, Height];

            // IDs count from the first stored glyph, not from StartChar.
            if (iCharID < 0 || iCharID >= MaxChar)
            {
                return bitmap;
            }
            for (int x = 0; x < Width; x++)
            {
                int nPos = SubFontOffset + 4;  // 偏移Font Size
                // Each glyph takes Width bytes per 8-row band; for an 8 by 16 glyph that is 16
                // bytes, so ID 3 starts 48 bytes past the 4-byte header.
                nPos = nPos + iCharID * (Width * ((Height + 7) / 8));
                for (int y = 0; y < Height; y++)
                {
                    // Bytes run across the columns of a band, and bit 0 is the band's top row;
                    // pixel (2,10) of an 8-wide glyph is byte 10, bit 2.
                    int nByte = x + (y / 8) * Width;  // 找出所在(8bit)
                    int nBit = y % 8;

                    if ((FontBin[nPos + nByte] & (1 << nBit)) != 0)
                    {
                        bitmap[x, y] = 1;
                    }
                    else
                    {
                        bitmap[x, y] = 0;
                    }

                }
            }

            return bitmap;

        }

        private void LoadFontInfo(int iSubFont)
        {
            // The sub font table starts at byte 6 with a big-endian 2-byte offset per entry,
            // pointing at a header of width, height, first and last character.
            SubFontOffset = (FontBin[6 + iSubFont * 2] << 8) + FontBin[6 + iSubFont * 2 + 1]; // 目前SubFont起始位置


            Width = FontBin[SubFontOffset];
            Height = FontBin[SubFontOffset + 1];
            StartChar = FontBin[SubFontOffset + 2];
            // First 32 and last 127 give 96 glyphs.
            MaxChar = FontBin[SubFontOffset + 3] - StartChar + 1;


        }
        public void DrawPixel(Graphics g, byte[,] bitmap)
        {

            // 依照bitmap資料大小繪圖

            int nPixSize = 2;
            for (int y = 0; y < bitmap.GetLength(1); y++)
            {
                for (int x = 0; x < bitmap.GetLength(0); x++)
                {

                    Brush brush;
                    if (bitmap[x, y] == 0)
                    {
                        brush = Brushes.Blue;
                    }
                    else
                    {
                        brush = Brushes.White;
                    }
                    // Each cell becomes a 2 by 2 pixel square from the surface origin, blue for 0
                    // and white otherwise.
                    g.FillRectangle(brush, x * nPixSize, y * nPixSize, nPixSize, nPixSize);
                }

            }
        }
    }
}
