/*
 * Works out where pieces of text land when a GUIStyle word-wraps them inside a fixed width.
 * GetStrRenderPieces splits text at newlines and word boundaries and gives each piece a row and a
 * top-left offset, measured with CalcSize and CalcHeight. GetStrPieceRenderRect runs a regex over
 * those pieces to locate each match. MakeSureMatchStrInOneLine pads matches with spaces, and
 * TrimStringWithinWidth cuts a string to a width and appends an ellipsis.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

namespace fortress
{
    public class GUIWordWrapHelper
	{
		/// <summary>
		/// One span of text: an inclusive character range in the source string, its text, a 1-based
		/// row, and its offset from the label's top-left corner.
		/// </summary>
		public class StrPieceInfo
		{
			public int renderRow = 0;
			public int startPos  = 0;
			public int endPos    = 0;
			public string text   = string.Empty;
			public Vector2 renderPos = new Vector2();
		}
		
		/// <summary>
		/// 确保指定的字符串能够出现在同一行
		/// </summary>
		public static string MakeSureMatchStrInOneLine(string text, string regexPattern) {
			// addNums counts the spaces inserted so far, because match indexes refer to the
			// original string while text grows. For example, "ab[c]d" with a match "[c]" at 2
			// becomes "ab [c]d", then "ab [c] d".
			int addNums = 0;
			int insertPos = 0;
			
			Match match = Regex.Match(text, regexPattern);
            while (match.Success)
            {
				insertPos = match.Index + addNums;
				// A space goes in before the match unless the match is at index 0 or its own first
				// character is a space.
				if (insertPos > 0 && text[insertPos] != ' ') {
					text = text.Insert(insertPos, " ");
					++addNums;
				}
				
				insertPos = match.Index + match.Value.Length + addNums;
				// A space goes in after the match unless the match ends the string or is already
				// followed by a space.
				if (insertPos < text.Length && text[insertPos] != ' ') {
					text = text.Insert(insertPos, " ");
					++addNums;
				}
				
                match = match.NextMatch();
            }
			return text;
		}
        
        public static List<StrPieceInfo> GetStrPieceRenderRect(GUIStyle guiStyle, float labelWidth, string text, string regexPattern) {
            List<StrPieceInfo> colorPieces = new List<StrPieceInfo>();
            // When the pattern never matches, an empty list is returned without measuring
            // anything.
            if (!Regex.IsMatch(text, regexPattern)) {
                return colorPieces;
            }
            
			float lineHeight = guiStyle.CalcHeight(new GUIContent("aa"), labelWidth);
			List<StrPieceInfo> pieceInfolist = GetStrRenderPieces(guiStyle, lineHeight, labelWidth, text);
			
			for (int pieceIndex = 0; pieceIndex < pieceInfolist.Count; pieceIndex++)
			{
    			StrPieceInfo pieceInfo = pieceInfolist[pieceIndex];
                // Matches are searched inside each piece separately, so a match is found only if
                // it lies wholly within one piece. Its positions are shifted by the piece's
                // startPos.
                Match match = Regex.Match(pieceInfo.text, regexPattern);
                while (match.Success)
                {
					StrPieceInfo csp = new StrPieceInfo();
					
					csp.startPos = pieceInfo.startPos + match.Index;
					csp.endPos = csp.startPos + match.Value.Length - 1;
					
					string preText = pieceInfo.text.Substring(0, match.Index);
					float height  = guiStyle.CalcHeight(new GUIContent(preText + match.Value), labelWidth);
					if (height > lineHeight + 2)  //计算文本高度时，考虑到误差，所以将计算值上调2pix，以保证文本正确渲染
					{
						// The prefix and the match wrapped inside this piece. The loop scans
						// preText backwards for the longest prefix that is shorter. The tail from
						// i gives x, and y moves down by the extra height. If no shorter prefix
						// turns up, renderPos stays (0,0).
						int i = 0;
						for (i = preText.Length - 1 ; i >= 0; --i) {
							float minHeight = guiStyle.CalcHeight(new GUIContent(preText.Substring(0, i)), labelWidth);
							if (minHeight < height - 2) {
								if (i == preText.Length - 1) {
									csp.renderPos.x = 0;
								} else {
									csp.renderPos.x = guiStyle.CalcSize(new GUIContent(preText.Substring(i, preText.Length - i))).x;
								}
                                
                                csp.renderPos.y = pieceInfo.renderPos.y + height - lineHeight;
								break;
							}
						}
					}
					else {
						// The match sits on the piece's own line, so x is the piece's x plus the
						// width of the text before the match.
						csp.renderPos.x = pieceInfo.renderPos.x + guiStyle.CalcSize(new GUIContent(preText)).x;
						csp.renderPos.y = pieceInfo.renderPos.y;
					}
					
    				csp.text = match.Value;
					colorPieces.Add(csp);
					
					match = match.NextMatch();
				}            
            }
			
            return colorPieces;
        }
		
		/// <param name="guiStyle">
		/// A <see cref="GUIStyle"/>
		/// </param>
		/// <param name="lineHeight">
		/// A <see cref="System.Single"/>
		/// </param>
		/// <param name="labelWidth">
		/// A <see cref="System.Single"/>
		/// </param>
		/// <param name="text">
		/// A <see cref="System.String"/>
		/// </param>
		/// <returns>
		/// A <see cref="StrPieceInfo"/>
		/// </returns>
		public static List<StrPieceInfo> GetStrRenderPieces(GUIStyle guiStyle, float lineHeight, float labelWidth, string text) {
			List<StrPieceInfo> pieceInfolist = new List<StrPieceInfo>();
			
			int row      = 0;
			int subStart = 0;
			// A lineHeight of zero or less means the caller had none, so it is measured here the
			// same way as in GetStrPieceRenderRect.
			if (lineHeight <= 0)
			{
				lineHeight = guiStyle.CalcHeight(new GUIContent("aa"), labelWidth);
			}
			
			for (int i = 0; i < text.Length; i++)
			{
				// A piece ends at a newline, at the last character, or before a space that is
				// followed by a non-space. The end-of-text test comes first, so text[i + 1] is
				// never read past the end.
				if ( text[i] == '\n'
                   || i == text.Length - 1
                   || (text[i] == ' ' && text[i + 1] != ' '))
				{
					StrPieceInfo spi = new StrPieceInfo();
					// Each piece starts two characters after the previous end, which skips the
					// single separating space or newline.
					spi.startPos = pieceInfolist.Count > 0 ? pieceInfolist[pieceInfolist.Count - 1].endPos + 2 : 0;
					spi.endPos = i == text.Length - 1 ? i : i - 1;
					spi.text = text.Substring(spi.startPos, spi.endPos - spi.startPos + 1);
					bool newLineFalg = true;
					// A piece after a newline always starts a row. Otherwise it stays on the
					// current row if the text from subStart through this piece fits labelWidth.
					if (pieceInfolist.Count > 0 && text[spi.startPos - 1] != '\n')
					{
						if (guiStyle.CalcSize(new GUIContent(text.Substring(subStart, spi.endPos - subStart + 1))).x <= labelWidth)
						{
							newLineFalg = false;
						}
					}                    
					if (newLineFalg)
					{
						spi.renderRow = ++row;
                        spi.renderPos.x = 0;
                        // Rows are 1-based, so row 3 gets y = 2 * lineHeight.
                        spi.renderPos.y = (row - 1) * lineHeight; 
						subStart = spi.startPos;
                        
						float height = guiStyle.CalcHeight(new GUIContent(spi.text), labelWidth);
                        // A single piece wider than the label wraps on its own. The binary search
                        // finds the index where its last wrapped line begins and makes that
                        // subStart, and row advances by the extra lines; for example, a piece
                        // three lines tall adds 2.
                        if (guiStyle.CalcSize(new GUIContent(spi.text)).x > labelWidth)
                        {
                            int minHeight = spi.startPos;
                            int maxHeight = spi.endPos;
                            subStart = (minHeight + maxHeight) / 2;
                            while (true)
                            {
                                if (guiStyle.CalcHeight(new GUIContent(spi.text.Substring(0, subStart - spi.startPos)), labelWidth) < height - 2) //误差2个像素
                                {
                                    minHeight = subStart;
                                }
                                else
                                {
                                    maxHeight = subStart;
                                }
                                
                                if (minHeight >= maxHeight - 1)
                                {
                                    if (guiStyle.CalcHeight(new GUIContent(spi.text.Substring(0, minHeight + 1 - spi.startPos)), labelWidth) < height - 2)
                                    {
                                        subStart = minHeight + 1;
                                    }
                                    else
                                    {
                                        subStart = minHeight;
                                    }
                                    break;
                                }
                                
                                subStart = (minHeight + maxHeight) / 2;
                            }
                            
                            row +=  Mathf.FloorToInt(height / lineHeight) - 1;
                        }
					}
					else {
						spi.renderRow = row;
						// x measures the row text up to, but not including, the separating space,
						// with "i" appended. For example, row "ab cd" with piece "cd" at 3
						// measures "abi".
						spi.renderPos.x = guiStyle.CalcSize(new GUIContent(text.Substring(subStart, spi.startPos - subStart - 1) + "i")).x;
						spi.renderPos.y = (row - 1) * lineHeight; 
					}
					
					pieceInfolist.Add(spi);
				}				
			}
			
			return pieceInfolist;
		}
		
		/// <summary>
		/// 取得指定宽度以内可显示的字符串
		/// </summary>
		/// <param name="guiStyle">
		/// A <see cref="GUIStyle"/>
		/// </param>
		/// <param name="content">
		/// A <see cref="System.String"/>
		/// </param>
		/// <param name="wrapWidth">
		/// A <see cref="System.Single"/>
		/// </param>
		/// <returns>
		/// A <see cref="System.String"/>
		/// </returns>
		public static string TrimStringWithinWidth(GUIStyle guiStyle, string content, float wrapWidth) {
			string res = content;
			string buffer = res;
			float minWidth;
			float maxWidth;
			
			int pos = 0;
			int min = 0;
			int max = res.Length;
			string ellipsis = "...";
			float ellipsisWidth = guiStyle.CalcSize(new GUIContent(ellipsis)).x;
			guiStyle.CalcMinMaxWidth(new GUIContent(res), out minWidth, out maxWidth);
			// A string whose full width fits is returned untouched. Otherwise a binary search
			// finds the longest prefix that fits wrapWidth minus the ellipsis width, and the
			// ellipsis is appended.
			if (maxWidth > wrapWidth)
			{
				pos = (max + min) / 2;
				while (true)
				{
					buffer = res.Substring(0, pos);
					
					guiStyle.CalcMinMaxWidth(new GUIContent(buffer), out minWidth, out maxWidth);
					if (maxWidth > wrapWidth - ellipsisWidth)
					{
						max = pos - 1;
					}
					else
					{
						min = pos;
					}
					
					// Once min and max are adjacent, one more measurement chooses between min and
					// min + 1 characters. If even the first character does not fit, only the
					// ellipsis is returned.
					if (min >= max - 1)
					{
						buffer = res.Substring(0, min + 1);
						guiStyle.CalcMinMaxWidth(new GUIContent(buffer), out minWidth, out maxWidth);
						
						if (maxWidth > wrapWidth - ellipsisWidth) {
							pos = min;
							buffer = res.Substring(0, pos);
						}
						else
						{
							pos = min + 1;
						}
						
						break;
					}
					pos = (max + min) / 2;
				}
			}
			else {
				return buffer;
			}
			return buffer + ellipsis;
		}
	}
}
