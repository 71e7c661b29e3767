/*
 * Shows a change log text resource in a rich text area and lets the user search it. The text is
 * read once on load, and Filter then runs on load and after every key-up in the Find box. Filter
 * resets the area to plain text, marks the first hit in each run blue and bold, and records some
 * hits in m_oMatches. Previous and Next step through those records with wrap-around, painting the
 * current one red and the others blue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class ChangeLog : ChildWindow
    {
        #region Member Variables

        /// <summary>
        /// Index into m_oMatches of the match painted red; -1 means none yet, so the first Next
        /// lands on 0 and the first Previous lands on the last match.
        /// </summary>
        private int m_iHighlightIndex = -1;
        /// <summary>
        /// Full text read from the resource. ClearFilter writes it back into the area each time,
        /// which drops all earlier formatting.
        /// </summary>
        private string m_sChangeLog = string.Empty;
        /// <summary>
        /// Matches found by the latest Filter run, in paragraph and run order; ClearFilter empties
        /// it.
        /// </summary>
        private List<Match> m_oMatches = new List<Match>();
        
        #endregion

        #region Public Methods

        public ChangeLog() :
            base()
        {
            InitializeComponent();
        }

        #endregion

        #region Helper Methods

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loading must come first: Filter begins with ClearFilter, which writes m_sChangeLog
            // back into the area.
            LoadChangeLog();
            Filter();
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            Filter();
        }

        private void OnPrevious(object sender, RoutedEventArgs e)
        {
            // Resets every recorded match to blue before one is painted red, so only the current
            // match stays red.
            UnhighlightAll();

            if (m_oMatches.Count > 0)
            {
                // Wraps backwards: from index 0 or from -1 it jumps to the last match, so with 3
                // matches, 0 goes to 2.
                if (m_iHighlightIndex - 1 < 0)
                {
                    m_iHighlightIndex = m_oMatches.Count - 1;
                }

                else
                {
                    m_iHighlightIndex--;
                }

                Highlight(m_iHighlightIndex);
            }
        }

        private void OnNext(object sender, RoutedEventArgs e)
        {
            UnhighlightAll();

            if (m_oMatches.Count > 0)
            {
                // Wraps forwards: with 3 matches, index 2 goes back to 0, and -1 goes to 0.
                if (m_iHighlightIndex + 1 >= m_oMatches.Count)
                {
                    m_iHighlightIndex = 0;
                }

                else
                {
                    m_iHighlightIndex++;
                }

                Highlight(m_iHighlightIndex);
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void LoadChangeLog()
        {
            // Reads changelog.txt, packaged as a resource in this assembly and addressed by a
            // relative component URI.
            StreamResourceInfo sri = Application.GetResourceStream(new Uri("NORVATEC.AIMS.DigitalDashboard;component/Assets/changelog.txt", UriKind.Relative));
            
            using (TextReader tr = new StreamReader(sri.Stream))
            {
                m_sChangeLog = tr.ReadToEnd();
                ClearFilter();
            }
        }

        private void Filter()
        {
            // Starts from unformatted text each time, so marks from the previous search are
            // removed and the match list is empty.
            ClearFilter();

            // An empty Find box skips the search and leaves zero matches, so both buttons end up
            // disabled.
            if (this.Find.Text != string.Empty)
            {
                Int32 iBlockBegin = 0;
                Int32 iBlockCount = 0;

                TextPointer oBlockStart = null;
                TextPointer oBlockEnd = null;

                Int32 iMatchStart = 0;
                Int32 iMatchEnd = 0;

                // Highlighting a match splits its run, so the loops walk copies of the paragraph
                // and run lists.
                foreach (Paragraph oBlock in new List<Block>(this.Content.Blocks))
                {
                    // Counts paragraphs starting at 1. The offset within the run is shifted by one,
                    // which skips the run's start marker before the text. For example, a match
                    // at index 3 in any paragraph gives a start offset of 4.
                    iBlockCount++;

                    foreach (Inline oInline in new List<Inline>(oBlock.Inlines))
                    {
                        if (oInline.GetType() == typeof(Run))
                        {
                            Run oRun = oInline as Run;
                            // Both sides are upper-cased so the search ignores case.
                            string sText = oRun.Text.ToUpper();
                            string sFind = this.Find.Text.ToUpper();

                            if (sText != string.Empty)
                            {
                                if (sText.Contains(sFind))
                                {
                                    // Only the first hit in each run is found; IndexOf gives its
                                    // position within the run text.
                                    iBlockBegin = sText.IndexOf(sFind);
                                    iMatchStart = iBlockBegin + 1;
                                    // The end offset uses the length of the typed text; a 4-letter
                                    // search found at index 3 gives start 4 and end 8.
                                    iMatchEnd = iBlockBegin + this.Find.Text.Length + 1;

                                    oBlockStart = oRun.ElementStart.GetPositionAtOffset(iMatchStart, LogicalDirection.Forward);
                                    oBlockEnd = oRun.ElementStart.GetPositionAtOffset(iMatchEnd, LogicalDirection.Forward);

                                    // Formatting is applied through the area's selection, so every
                                    // match moves the selection.
                                    this.Content.Selection.Select(oBlockStart, oBlockEnd);
                                    this.Content.Selection.ApplyPropertyValue(Inline.ForegroundProperty, new SolidColorBrush(Colors.Blue));
                                    this.Content.Selection.ApplyPropertyValue(Inline.FontWeightProperty, FontWeights.Bold);

                                    // A hit is recorded only when, after the formatting above is
                                    // applied, the run object's whole text equals the search text
                                    // in upper case. Other marked hits stay blue but cannot be
                                    // stepped to.
                                    if (oRun.Text.ToUpper() == sFind)
                                    {
                                        Match oMatch = new Match();
                                        oMatch.Start = oBlockStart;
                                        oMatch.End = oBlockEnd;
                                        oMatch.StartOffset = iMatchStart;
                                        oMatch.EndOffset = iMatchEnd;

                                        m_oMatches.Add(oMatch);
                                    }
                                }
                            }
                        }
                    }
                }

                // Moves the selection off the last match and back to the start of the content.
                SelectTop();
            }

            // A single match still enables both buttons; stepping then repaints the same match
            // red.
            if (m_oMatches.Count == 0)
            {
                this.MatchCount.Text = "No Matches";
                this.Next.IsEnabled = false;
                this.Previous.IsEnabled = false;
            }

            else if (m_oMatches.Count == 1)
            {
                this.MatchCount.Text = "1 Match";
                this.Next.IsEnabled = true;
                this.Previous.IsEnabled = true;
            }

            else if (m_oMatches.Count > 1)
            {
                this.MatchCount.Text = string.Format("{0} Matches", m_oMatches.Count);
                this.Next.IsEnabled = true;
                this.Previous.IsEnabled = true;
            }
        }

        private void ClearFilter()
        {
            // Index -1 makes the next step start from either end.
            m_iHighlightIndex = -1;
            m_oMatches.Clear();

            // Replacing the whole selection with the stored text rebuilds the content, discarding
            // the previous runs and their formatting.
            this.Content.SelectAll();
            this.Content.Selection.Text = m_sChangeLog;

            SelectTop();
        }

        private void SelectTop()
        {
            // Selects from the content start to the next insertion position, leaving a
            // one-position selection at the top of the text.
            TextPointer oTop = this.Content.ContentStart;
            TextPointer oNext = oTop.GetNextInsertionPosition(LogicalDirection.Forward);
            this.Content.Selection.Select(oTop, oNext);
        }

        private void UnhighlightAll()
        {
            foreach (Match oMatch in m_oMatches)
            { 
                this.Content.Selection.Select(oMatch.Start, oMatch.End);
                this.Content.Selection.ApplyPropertyValue(Inline.ForegroundProperty, new SolidColorBrush(Colors.Blue));
            }
        }

        private void Highlight(int iIndex)
        {
            // Reads the match at m_iHighlightIndex; both callers set that field first and pass the
            // same value.
            Match oMatch = m_oMatches[m_iHighlightIndex];
            this.Content.Selection.Select(oMatch.Start, oMatch.End);
            this.Content.Selection.ApplyPropertyValue(Inline.ForegroundProperty, new SolidColorBrush(Colors.Red));
        }
        #endregion
    }
}
