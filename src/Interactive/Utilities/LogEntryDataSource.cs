/*
 * Feeds log entries to a Terminal.Gui ListView. Each entry is formatted as one line of time,
 * weight, name and text and cached per entry; warnings and critical entries are colored, and each
 * item has a mark bit. The constructor formats every entry once to find the longest line for
 * Length, and Render reuses those cached strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorleLix.Common;
using NStack;
using Terminal.Gui;
using Attribute = Terminal.Gui.Attribute;

namespace TorleLix.TUI.Interactive.Utilities
{
    internal class LogEntryDataSource : IListDataSource
    {
        /// <summary>
        /// The item count and mark bits are fixed at construction while Count follows the live
        /// list, so entries added later can't be marked.
        /// </summary>
        private readonly int _itemCount;
        private readonly Dictionary<LogEntry, string> _stringCache = [];
        private readonly IList<LogEntry> _srcList;
        private readonly BitArray marks;

        /// <summary>
        /// A null source leaves Count and Length at 0 and marks unset. IsMarked and SetMark still
        /// stay in range, because _itemCount is then 0.
        /// </summary>
        public LogEntryDataSource(IList<LogEntry> source)
        {
            if (source != null)
            {
                _itemCount = source.Count;
                marks = new BitArray(_itemCount);
                _srcList = source;
                Length = GetMaxLengthItem();
            }
        }

        public int Count
        {
            get
            {
                if (_srcList == null)
                {
                    return 0;
                }

                return _srcList.Count;
            }
        }

        public int Length { get; }

        /// <summary>
        /// start is the horizontal scroll offset. The cursor moves start columns left, so the first
        /// start characters fall outside the clip region set by ClipToBounds, which is restored at
        /// the end.
        /// </summary>
        public void Render(ListView container, ConsoleDriver driver, bool marked, int item, int col, int line,
            int width, int start = 0)
        {
            var bounds = container.ClipToBounds();
            container.Move(col - start, line);
            var e = _srcList?[item];
            // A null entry or null list falls through to the normal colors.
            var normalAttr = e?.Weight switch
            {
                LogWeight.Warning => new Attribute(Color.BrightYellow, Colors.Base.Normal.Background),
                LogWeight.Critical or LogWeight.CriticalError => new Attribute(Color.Red, Colors.Base.Normal.Background),
                _ => new Attribute(Colors.Base.Normal.Foreground, Colors.Base.Normal.Background),
            };
            driver.SetAttribute(normalAttr);
            if (e == null)
            {
                RenderUstr(driver, NStack.ustring.Make(""), col, line, width);
            }
            else
            {
                RenderUstr(driver, getConsoleLogStringFromEntry(e), col, line, width, start);
            }

            driver.Clip = bounds;
        }

        public bool IsMarked(int item)
        {
            if (item >= 0 && item < _itemCount)
            {
                return marks[item];
            }

            return false;
        }

        public void SetMark(int item, bool value)
        {
            if (item >= 0 && item < _itemCount)
            {
                marks[item] = value;
            }
        }

        public IList ToList()
        {
            return (IList)_srcList;
        }

        /// <summary>
        /// Measures length in chars, not display columns. Null entries are skipped, and an empty
        /// list gives 0.
        /// </summary>
        private int GetMaxLengthItem()
        {
            if (_srcList != null)
            {
                if (_srcList is not { Count: 0 })
                {
                    var num = 0;
                    for (var i = 0; i < _srcList.Count; i++)
                    {
                        var logEntry = _srcList[i];
                        if (logEntry != null)
                        {
                            var length = getConsoleLogStringFromEntry(logEntry).Length;
                            if (length > num)
                            {
                                num = length;
                            }
                        }
                    }

                    return num;
                }
            }

            return 0;
        }

        /// <summary>
        /// Clips the text to width + start columns, then pads with spaces. Example: width 10, start
        /// 0 and a 4-column text leave width 6, and the loop writes six spaces. With start 2 and a
        /// 20-column text, 12 columns are written and there is no padding, since -2 + 2 is not
        /// above 0.
        /// </summary>
        private static void RenderUstr(ConsoleDriver driver, NStack.ustring ustr, int col, int line, int width,
            int start = 0)
        {
            var ustring = TextFormatter.ClipAndJustify(ustr, width + start,
                TextAlignment.Left);
            driver.AddStr(ustring);
            width -= TextFormatter.GetTextWidth(ustring);
            while (width-- + start > 0)
            {
                driver.AddRune(' ');
            }
        }

        private string getConsoleLogStringFromEntry(LogEntry e)
        {
            // Each distinct entry is formatted once and kept for the life of this source.
            if (!_stringCache.TryGetValue(e, out var tmpString))
            {
                tmpString = $"{e.Time} {e.WeightString} {e.Name} {e.Entry}";
                _stringCache.Add(e, tmpString);
            }

            return tmpString;
        }
    }
}
