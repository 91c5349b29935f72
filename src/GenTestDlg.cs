/*
 * Builds a multiple-choice test and its answer key inside a Word document from an XML element
 * whose child elements are questions, while a small progress dialog is shown. Loading the form
 * calls Generate, which writes the test paper, a page break, and then the same paper again with
 * ShowResult set so that correct answers are highlighted. Every writer method is static and shares
 * Doc, Range and PageWidth: each one adds a paragraph at Range, fills it (often with a table),
 * then moves Range to that paragraph so the next writer continues from there. Question text passes
 * through steps that turn <sub>, <sup>, <b>, <i> and <u> tags and latex(...) calls into Word
 * formatting and equations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;

namespace DrareNex
{
    public class GenTestDlg : Form
    {
        /// <summary>
        /// Format strings shared by all static writers. Generate replaces QuestionLabel with the
        /// content's item-label attribute, and because the field is static it keeps that value for
        /// later dialogs.
        /// </summary>
        static string QuestionLabel = "Câu {0}";
        static string ChoiceLabel = "{0}.  {1}";
        static string ItemLabel = "({0})  {1}";
        /// <summary>
        /// IndexLabel ends with a no-break space, so id 3 renders as "(3)" plus one character, four
        /// in all. GenOptionId includes that character in s.Length when it computes offsets.
        /// </summary>
        static string IndexLabel = "({0})\u00A0";
        static string GroupLabel = "|{0}|";
        /// <summary>
        /// CreateTestPaper sets this for each pass. When it is true, the writers highlight correct
        /// answers for the answer key.
        /// </summary>
        static bool ShowResult = false;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar prgGeneration;
        private System.Windows.Forms.Label lblGeneration;
        /// <summary>
        /// The XML element whose children are the questions. It is held per instance and passed
        /// down to the static writers.
        /// </summary>
        private System.Xml.XmlElement Content;
        /// <summary>
        /// Target document and current insertion point. Range is reassigned after every paragraph
        /// or table that is written, so the writers must run one after another in document order.
        /// </summary>
        private static Document Doc;
        private static Microsoft.Office.Interop.Word.Range Range;
        /// <summary>
        /// Usable line width in points: page width minus the left and right margins. Generate sets
        /// it, and it is used for tab stops and column widths.
        /// </summary>
        private static float PageWidth;
        /// <summary>
        /// Passed by reference for optional COM parameters so that Word applies its defaults.
        /// </summary>
        private static object missing = System.Reflection.Missing.Value;

        /// <summary>
        /// Disposes the designer components only when called through Dispose(), then lets Form
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblGeneration = new System.Windows.Forms.Label();
            this.prgGeneration = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // lblGeneration
            // 
            this.lblGeneration.AutoSize = true;
            this.lblGeneration.Location = new System.Drawing.Point(13, 13);
            this.lblGeneration.Name = "lblGeneration";
            this.lblGeneration.Size = new System.Drawing.Size(120, 13);
            this.lblGeneration.TabIndex = 0;
            this.lblGeneration.Text = "Đang sinh để kiểm tra...";
            // 
            // prgGeneration
            // 
            this.prgGeneration.Location = new System.Drawing.Point(16, 32);
            this.prgGeneration.Name = "prgGeneration";
            this.prgGeneration.Size = new System.Drawing.Size(260, 23);
            this.prgGeneration.TabIndex = 1;
            // 
            // GenTestDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(290, 71);
            this.Controls.Add(this.lblGeneration);
            this.Controls.Add(this.prgGeneration);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GenTestDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sinh đề và đáp án";
            this.Load += new System.EventHandler(this.GenTestDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Only stores the target document and the question content; writing starts from the Load
        /// handler. Doc is static, so the most recently constructed dialog decides which document
        /// the writers use.
        /// </summary>
        public GenTestDlg(Document DestDoc, XmlElement SrcContent)
        {
            InitializeComponent();
            Content = SrcContent;
            Doc = DestDoc;
        }

        public void Generate()
        {
            // Writing starts at the document's whole content range; later writers narrow Range to
            // each new paragraph.
            Range = Doc.Content;
            PageWidth = Doc.PageSetup.PageWidth - Doc.PageSetup.LeftMargin - Doc.PageSetup.RightMargin;
            if (Content.HasAttribute("item-label"))
            {
                QuestionLabel = Content.GetAttribute("item-label");
            }
            // Refresh repaints the label at once. Generation runs on the UI thread inside Load, so
            // the form would not otherwise repaint until it finishes.
            lblGeneration.Text = "Đang sinh đề kiểm tra...";
            lblGeneration.Refresh();
            // The first pass writes the test without answers. The page break goes at the Range
            // left by that pass, and the second pass writes the answer key after it.
            CreateTestPaper(Content, "BÀI KIỂM TRA TRẮC NGHIỆM <MÔN HỌC>", false);
            object breakType = WdBreakType.wdPageBreak;
            Range.InsertBreak(ref breakType);
            lblGeneration.Text = "Đang sinh đáp án...";
            lblGeneration.Refresh();
            CreateTestPaper(Content, "ĐÁP ÁN BÀI KIỂM TRA TRẮC NGHIỆM", true);
        }

        /// <summary>
        /// Writes one complete paper: header table, name/class and date/score lines, all questions,
        /// an optional bulleted note and a centered end marker. ShowR is copied into the static
        /// ShowResult, which the writers read.
        /// </summary>
        void CreateTestPaper(XmlElement Content, string Title, bool ShowR)
        {
            ShowResult = ShowR;
            CreateTestHeader(Content, Title);
            float[] tabSpaces;
            // Tab stops for the two info lines. The first tab dot-leads to 288 points and the
            // second to the right margin at PageWidth; RenderTabSpace matches tabs to positions in
            // order.
            tabSpaces = new float[] { 288, PageWidth };
            RenderTabSpace(CreateText("Họ tên học sinh: \t  Lớp:\t", 1, 0, 0), tabSpaces);
            RenderTabSpace(CreateText("Ngày thi: \t  Điểm: \t", 1, 0, 0), tabSpaces);

            CreateTestContent(Content, 1, false);

            // A note is written only when the attribute exists and is non-empty. The label is
            // bold, italic, underlined and dark red; the note text is italic with a default
            // bullet.
            if (Content.HasAttribute("note") && Content.GetAttribute("note") != "")
            {
                CreateText("Lưu ý:", 1, 1, 1).Font.ColorIndex = WdColorIndex.wdDarkRed;
                CreateText(Content.GetAttribute("note"), 0, 1, 0).ListFormat.ApplyBulletDefault(ref missing);
            }
            Microsoft.Office.Interop.Word.Range endLine = CreateText("\u000b----- HẾT -----", 1, 0, 0);
            endLine.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
        }

        // Lấy danh sách id của các để kiểm tra (được lưu đệm trong đề cương)
        public static string GetTestIdList(XmlElement Content)
        {
            // Collects the Id attribute of each direct child in order and joins the values with
            // commas, so children with Id 12, 15 and 20 give "12,15,20". Every child needs an Id
            // attribute.
            string[] ItemIdList = new string[Content.ChildNodes.Count];
            for (int i = 0; i < Content.ChildNodes.Count; i++)
            {
                ItemIdList[i] = Content.ChildNodes[i].Attributes["Id"].Value;
            }
            return String.Join(",", ItemIdList);
        }

        // Tìm số lượng các câu hỏi trong cây XML của một đề cương
        static int QuestionCount(XmlElement node)
        {
            // A node with no children counts as one question, and a group adds up the counts of
            // its children. A reading with three sub-questions therefore counts 3, not 4, and a
            // root element with no children at all still yields 1.
            if (node.ChildNodes.Count == 0)
            {
                return 1;
            }
            else
            {
                int count = 0;
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    count += QuestionCount((XmlElement)node.ChildNodes[i]);
                }
                return count;
            }
        }

        // Tìm số lượng các câu trả lời tồn tại trong cây XML của một câu hỏi
        static int AnswerCount(XmlElement node, string AttrName)
        {
            int i;
            // Counts consecutive attributes AttrName1, AttrName2 and so on, stopping at the first
            // missing or empty one, since GetAttribute returns an empty string for a missing
            // attribute. Answer1 to Answer4 with no Answer5 gives 4; if Answer3 is missing, the
            // result is 2 even when Answer4 exists.
            for (i = 0; node.GetAttribute(AttrName + (i + 1)) != ""; i++);
            return i;
        }

        // Lấy thời gian của năm học: 2008-2009
        static string ClassYear()
        {
            DateTime TimeNow = DateTime.Now;
            // Months after June belong to the school year that starts this calendar year. January
            // to June belong to the school year that started the year before.
            if (TimeNow.Month > 6)
            {
                return TimeNow.Year + "-" + (TimeNow.Year + 1);
            }
            else
            {
                return (TimeNow.Year - 1) + "-" + TimeNow.Year;
            }
        }

        // Xác định vùng Range thông qua mốc tọa độ tương đối
        static Microsoft.Office.Interop.Word.Range SubRange(Microsoft.Office.Interop.Word.Range Range, int Start, int End)
        {
            // Start and End are offsets from the start of Range. Duplicate gives a separate range
            // object, so setting its bounds leaves the caller's Range where it was.
            Microsoft.Office.Interop.Word.Range r = Range.Duplicate;
            r.SetRange(Range.Start + Start, Range.Start + End);
            return r;
        }

        //---------------------------
        // Tạo khung để thi
        //---------------------------
        static void CreateTestHeader(XmlElement Content, string Title)
        {
            string Line = "";
            object range = Range;
            // The header is a one-row, two-column table placed in a new paragraph at the insertion
            // point, with its first column set to 180 points.
            Microsoft.Office.Interop.Word.Paragraph p1 = Doc.Paragraphs.Add(ref range);

            Microsoft.Office.Interop.Word.Table tabHeader = Doc.Tables.Add(p1.Range, 1, 2, ref missing, ref missing);
            tabHeader.Columns.SetWidth(180, WdRulerStyle.wdAdjustFirstColumn);
            Microsoft.Office.Interop.Word.Range rngHeader = tabHeader.Cell(1, 1).Range;

            Line = "PHÒNG GD&ĐT <QUẬN/HUYỆN>\u000bTRƯỜNG <TÊN TRƯỜNG HỌC>";
            // When a user is known, the placeholder school lines are replaced by the user's
            // province and address in upper case.
            if (VioletRibbon.userid != "")
            {
                Line = VioletRibbon.userprovince.ToUpper() + "\u000b" + VioletRibbon.useraddress.ToUpper();
            }
            rngHeader.Text = Line + "\u000bMã số: ....../" + ClassYear();
            SubRange(rngHeader, 0, Line.Length).Font.Bold = 1;
            rngHeader.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;

            rngHeader = tabHeader.Cell(1, 2).Range;
            // Without a title attribute, the caller's Title and a placeholder time are used. With
            // it, the title, time limit and author come from the content. Either way only the
            // title is bolded, because Title.Length is read after Title is reassigned.
            if (!Content.HasAttribute("title"))
            {
                rngHeader.Text = Title + "\u000bThời gian làm bài: <?> phút\u000bSố câu hỏi: " + QuestionCount(Content) + " câu";
            }
            else
            {
                Title = Content.GetAttribute("title").ToUpper();
                rngHeader.Text = Title + "\u000bBài gồm " + QuestionCount(Content) + " câu hỏi, thời gian làm: " + Content.GetAttribute("timelimit") + " phút\u000bNgười ra đề: " + Content.GetAttribute("authorname");
            }
            SubRange(rngHeader, 0, Title.Length).Font.Bold = 1;
            rngHeader.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
            // Following writers continue from the header paragraph.
            Range = p1.Range;
        }

        //---------------------------
        // Nối thêm một dòng vào tài liệu
        //---------------------------
        static Microsoft.Office.Interop.Word.Range CreateText(string Title, int Bold, int Italic, int Underline)
        {
            // An empty string writes nothing and returns null. CreateTestContent checks for null
            // when a group title is missing.
            if (Title == "")
            {
                return null;
            }
            object range = Range;
            Microsoft.Office.Interop.Word.Paragraph p1 = Doc.Paragraphs.Add(ref range);
            // The formatting is set before the text so the new text takes it on. The paragraph
            // mark added afterwards starts the next line.
            p1.Range.Font.Bold = Bold;
            p1.Range.Font.Italic = Italic;
            p1.Range.Font.Underline = Underline == 1 ? WdUnderline.wdUnderlineSingle : WdUnderline.wdUnderlineNone;
            p1.Range.Text = Title;
            p1.Range.InsertParagraphAfter();
            // The returned range is computed from Range before Range moves, and covers
            // Title.Length characters from its start. Callers use it to recolor, align, bullet or
            // add tab stops to the line just written.
            Microsoft.Office.Interop.Word.Range r = SubRange(Range, 0, Title.Length);
            Range = p1.Range;
            return r;
        }

        //---------------------------
        // Đăt văn bản vào một vùng
        //---------------------------
        static void SetContent(Microsoft.Office.Interop.Word.Range Range, string Text)
        {
            // Tag markup is converted first. Then each latex(...) span becomes an equation object,
            // and BuildUp turns its linear text into built-up math layout.
            Range.Text = Text;
            RenderScript(Range);
            RenderEquation(Range).BuildUp();
        }

        //---------------------------
        // Đánh dấu một đoạn để hiện lời giải
        //---------------------------

        static void SetHighlight(Microsoft.Office.Interop.Word.Range Range)
        {
            // White text on a black highlight makes a correct answer stand out in the answer key.
            Range.HighlightColorIndex = WdColorIndex.wdBlack;
            Range.Font.Color = WdColor.wdColorWhite;
        }

        //---------------------------
        // Tạo dòng trả lời cho câu hỏi trắc nghiệm
        //---------------------------
        static void CreateOption(XmlElement node, int Index, Microsoft.Office.Interop.Word.Range Range)
        {
            // Index 1 maps to the letter 'A' (1 + 64), so the option reads "A.  " followed by the
            // Answer1 text. Only the letter is bolded.
            SetContent(Range, string.Format(ChoiceLabel, (char)(Index + 64), node.GetAttribute("Answer" + Index)));
            SubRange(Range, 0, 1).Font.Bold = 1;
            // Result lists correct option numbers as digits. With Result "13", options A and C are
            // highlighted when ShowResult is set.
            if (ShowResult && node.GetAttribute("Result").IndexOf(Index.ToString()) != -1)
            {
                SetHighlight(Range);
            }
        }

        /// <summary>
        /// Writes an id followed by a barred row of letter choices. Id 5 and Count 3 give "(5)", a
        /// no-break space, then "|   A.     B.     C.  |". Each choice is three spaces plus the
        /// four-character "X.  ", seven characters in all, which sets the stride used for the
        /// highlight.
        /// </summary>
        static void GenOptionId(Microsoft.Office.Interop.Word.Range BlankR, int Count, int Id, int Result, char firstLetter)
        {
            string s1 = "";
            for (int j = 0; j < Count; j++)
            {
                s1 = s1 + "   " + string.Format(ChoiceLabel, (char)(j + firstLetter), "");
            }
            string s = string.Format(IndexLabel, Id);
            BlankR.Text = s + string.Format(GroupLabel, s1);
            // Bolds s1 between the bars; offset s.Length + 1 skips the id and the opening bar.
            SubRange(BlankR, s.Length + 1, s.Length + s1.Length + 1).Font.Bold = 1;
            if (ShowResult)
            {
                // Highlights seven characters for choice number Result, starting one character
                // into its slot. Result 2 with s.Length 4 covers offsets 13 to 20.
                SetHighlight(SubRange(BlankR, s.Length + 2 + (Result - 1) * 7, s.Length + 2 + Result * 7));
            }
        }

        //---------------------------
        // Thêm các thuộc tính tạo khoảng trống tab
        //---------------------------
        static void RenderTabSpace(Microsoft.Office.Interop.Word.Range Range, float[] TabPos)
        {
            // Each tab character, in order, gets the next position from TabPos as a left tab stop
            // with a dot leader, so the text before it is followed by dots up to that position.
            // TabPos needs at least as many entries as the range has tabs.
            object Align = WdTabAlignment.wdAlignTabLeft;
            object Leader = WdTabLeader.wdTabLeaderDots;
            int i = 0, j = 0;
            while (i < Range.Text.Length)
            {
                i = Range.Text.IndexOf("\t", i);
                if (i == -1) return;
                Microsoft.Office.Interop.Word.Range r = SubRange(Range, i, i + 1);
                // The tab character itself is unbolded and made three points smaller, so the dot
                // leader it draws is lighter than the surrounding text.
                r.Font.Bold = 0;
                r.Font.Size = r.Font.Size - 3;
                r.Paragraphs.TabStops.Add(TabPos[j], ref Align, ref Leader);
                i++;
                j++;
            }
        }

        /// <summary>
        /// Replaces each latex( ... ) call, matched without regard to case, with its inner text and
        /// registers that text as an equation. It returns the range's OMaths so the caller can run
        /// BuildUp once all equations exist.
        /// </summary>
        public static Microsoft.Office.Interop.Word.OMaths RenderEquation(Microsoft.Office.Interop.Word.Range Range)
        {
            const string func = "latex";
            string s = Range.Text;
            // s is reread from Range.Text after each replacement, because removing "latex(" and
            // ")" shortens the text and shifts later offsets.
            for (int i = 0; i < s.Length; s = Range.Text)
            {
                i = s.IndexOf(func + "(", i, StringComparison.OrdinalIgnoreCase);
                if (i == -1)
                {
                    break;
                }
                // P counts open brackets: '(' and '[' open and ')' and ']' close, except that a
                // '[' followed by '█' is not counted. The scan stops just past the bracket that
                // brings P to zero.
                int P = 1;
                int k;
                for (k = i + func.Length + 1; k < s.Length && P > 0; k++)
                {
                    if (s[k] == '(' || s[k] == '[' && s[k + 1] != '█')
                    {
                        P++;
                    }
                    if (s[k] == ')' || s[k] == ']')
                    {
                        P--;
                    }
                }
                // When the scan reaches the end of the text, the range end is moved forward by the
                // default unit before the equation span is taken.
                if (k >= s.Length)
                {
                    Range.MoveEnd(ref missing, ref missing);
                }
                // For "x = latex(a^2) + 1", i is 4 and k ends at 14, so eq spans "latex(a^2)" and
                // is replaced by "a^2". i then advances by 3 and the search continues after the
                // equation.
                Microsoft.Office.Interop.Word.Range eq = SubRange(Range, i, k);
                eq.Text = s.Substring(i + func.Length + 1, k - i - func.Length - 2);
                Range.OMaths.Add(eq);
                i += eq.Text == null ? 0 : eq.Text.Length;
            }
            return Range.OMaths;
        }

        // Linearize Equation in a Range (for LaTeX rendering)
        public static void RenderLatex(Microsoft.Office.Interop.Word.Range Range)
        {
            // Turns each equation back into plain text: it linearizes the equation, clears bold,
            // removes the math object and wraps the linear text in backticks, giving for example
            // `a^2`.
            foreach (Microsoft.Office.Interop.Word.OMath omath in Range.OMaths)
            {
                omath.Linearize();
                omath.Range.Bold = 0;
                string s = omath.Range.Text;
                omath.Remove();
                omath.Range.Text = "`" + s + "`";
            }
        }

        public static void RenderHTML(Microsoft.Office.Interop.Word.Range Range)
        {
            // Inverse of RenderScript. It walks the range one character at a time, clears
            // subscript, superscript, bold, italic and single underline, and writes matching tags
            // instead. An opening tag goes before the first formatted character of a run and a
            // closing tag before the first unformatted one; -1 is Word's value for a set font
            // flag.
            bool Sub = false, Sup = false, Bold = false, Italic = false, Under = false;
            for (int i = 1; i <= Range.Characters.Count; i++)
            {
                Microsoft.Office.Interop.Word.Range r = Range.Characters[i];
                if (r.Font.Subscript == -1)
                {
                    r.Font.Subscript = 0;
                    if (!Sub)
                    {
                        Sub = true;
                        r.InsertBefore("<sub>");
                        // Inserting text before r shifts the characters. Advancing i by the tag
                        // length makes the loop resume after the original character instead of
                        // walking through the inserted tag.
                        i += 5;
                    }
                }
                else if (Sub)
                {
                    Sub = false;
                    r.InsertBefore("</sub>");
                    i += 6;
                }
                if (r.Font.Superscript == -1)
                {
                    r.Font.Superscript = 0;
                    if (!Sup)
                    {
                        Sup = true;
                        r.InsertBefore("<sup>");
                        i += 5;
                    }
                }
                else if (Sup)
                {
                    Sup = false;
                    r.InsertBefore("</sup>");
                    i += 6;
                }
                if (r.Font.Bold == -1)
                {
                    r.Font.Bold = 0;
                    if (!Bold)
                    {
                        Bold = true;
                        r.InsertBefore("<b>");
                        i += 3;
                    }
                }
                else if (Bold)
                {
                    Bold = false;
                    r.InsertBefore("</b>");
                    i += 4;
                }
                if (r.Font.Italic == -1)
                {
                    r.Font.Italic = 0;
                    if (!Italic)
                    {
                        Italic = true;
                        r.InsertBefore("<i>");
                        i += 3;
                    }
                }
                else if (Italic)
                {
                    Italic = false;
                    r.InsertBefore("</i>");
                    i += 4;
                }
                if (r.Font.Underline == WdUnderline.wdUnderlineSingle)
                {
                    r.Font.Underline = WdUnderline.wdUnderlineNone;
                    if (!Under)
                    {
                        Under = true;
                        r.InsertBefore("<u>");
                        i += 3;
                    }
                }
                else if (Under)
                {
                    Under = false;
                    r.InsertBefore("</u>");
                    i += 4;
                }
            }
        }

        private static void RenderScript(Microsoft.Office.Interop.Word.Range Range)
        {
            // Processes the tags in the fixed order sup, sub, b, i, u, one pass per tag. Each
            // <tag>…</tag> span is replaced by its inner text, which then receives the formatting.
            // For "H<sub>2</sub>O", i is 1 and j is 7, so the span "<sub>2</sub>" becomes a
            // subscript "2".
            foreach (string tag in new string[] { "sup", "sub", "b", "i", "u" })
            {
                string ob = "<" + tag + ">", cb = "</" + tag + ">";
                for (int i = 0; i < Range.Text.Length; )
                {
                    i = Range.Text.IndexOf(ob, i);
                    if (i == -1)
                    {
                        break;
                    }
                    int j = Range.Text.IndexOf(cb, i + ob.Length);
                    // A missing closing tag makes the span run to the end of the range.
                    if (j == -1)
                    {
                        j = Range.Text.Length;
                    }
                    Microsoft.Office.Interop.Word.Range r = SubRange(Range, i, Math.Min(j + cb.Length, Range.Text.Length));
                    r.Text = Range.Text.Substring(i + ob.Length, j - i - ob.Length);
                    if (tag == "sup")
                    {
                        r.Font.Superscript = -1;
                    }
                    if (tag == "sub")
                    {
                        r.Font.Subscript = -1;
                    }
                    if (tag == "b")
                    {
                        r.Font.Bold = 1;
                    }
                    if (tag == "i")
                    {
                        r.Font.Italic = 1;
                    }
                    if (tag == "u")
                    {
                        r.Font.Underline = WdUnderline.wdUnderlineSingle;
                    }
                    // Skips past the inserted inner text so it is not searched again for the same
                    // tag.
                    i += r.Text.Length;
                }
            }
        }

        //---------------------------
        // Tạo ô trống cho câu hỏi cần trả lời điền vào chỗ trống, hoặc thêm nhãn cho các câu nối cặp
        //---------------------------
        static void RenderBlankCell(Microsoft.Office.Interop.Word.Range Range, XmlElement node, int StartId)
        {
            // Each run of two or more underscores is a blank. The j-th blank uses the j-th child
            // of node and is numbered StartId + j, so blanks and child items must appear in the
            // same order and number.
            int i = 0, j = 0;
            while (i < Range.Text.Length)
            {
                i = Range.Text.IndexOf("__", i);
                if (i == -1)
                {
                    return;
                }
                int k = i + 2;
                while (k < Range.Text.Length && Range.Text[k] == '_')
                {
                    k++;
                }
                Microsoft.Office.Interop.Word.Range r = SubRange(Range, i, k);
                XmlElement item = (XmlElement)node.ChildNodes[j];
                string Result = item.GetAttribute("Result");
                // In blank-matching, a blank becomes a row of lettered choices, one per child, and
                // the child's Result number marks the answer.
                if (node.GetAttribute("Type") == "blank-matching") GenOptionId(r, node.ChildNodes.Count, StartId + j, int.Parse(Result), 'A');
                else
                {
                    string id = string.Format(IndexLabel, StartId + j);
                    // In the answer key, a blank-filling blank shows its Result text highlighted.
                    // Otherwise the blank becomes the id followed by four no-break spaces per
                    // underscore, so "____" with id 5 gives "(5)", 17 no-break spaces and a space.
                    if (node.GetAttribute("Type") == "blank-filling" && ShowResult == true)
                    {
                        r.Text = id + "  " + Result + "  ";
                        SetHighlight(r);
                    }
                    else r.Text = id + new string('\u00a0', r.Text.Length * 4) + " ";
                }
                r.Font.Underline = WdUnderline.wdUnderlineDotted;
                // Continues after the replacement text, whose length differs from the underscore
                // run.
                i += r.Text.Length;
                j++;
            }
        }

        //---------------------------
        // Xuống dòng trong đoạn. Giả lập cơ chế html lb và br
        //---------------------------
        static void BreakParagraph(Microsoft.Office.Interop.Word.Range Range)
        {
            int i = 0;
            string tag = "\\n";
            while (i < Range.Text.Length)
            {
                i = Range.Text.IndexOf(tag, i);
                if (i == -1)
                {
                    return;
                }
                int j = i + tag.Length;
                string ReplaceTag = "\u000b";
                // The bounds check keeps Substring inside the text when a marker sits at the very
                // end.
                if (j + tag.Length <= Range.Text.Length && Range.Text.Substring(j, tag.Length) == tag)
                {
                    j += tag.Length;
                    ReplaceTag = "\n";
                }
                SubRange(Range, i, j).Text = ReplaceTag;
                i += ReplaceTag.Length;
            }
        }

        //---------------------------
        // Tạo câu hỏi
        //---------------------------
        static void CreateQuestion(XmlElement node, int ItemId, int LastId)
        {
            object r = Range;
            // A choice question with no Question text writes nothing here; CreateChoice puts its
            // label in an extra first table column instead.
            if (node.GetAttribute("Type") == "choice" && node.GetAttribute("Question") == "")
            {
                return;
            }
            // A group spans a number range. With the default label, ItemId 3 and LastId 5 give
            // "Câu 3 - 5", and a single question gives "Câu 3".
            string s1 = string.Format(QuestionLabel, ItemId + (LastId > ItemId ? " - " + LastId : ""));
            Microsoft.Office.Interop.Word.Paragraph p = Doc.Paragraphs.Add(ref r);
            SetContent(p.Range, s1 + ": " + node.GetAttribute("Question"));
            // Only the label is bold and underlined; the question text keeps the formatting
            // applied by SetContent.
            Microsoft.Office.Interop.Word.Range s1r = SubRange(p.Range, 0, s1.Length);
            s1r.Font.Bold = 1;
            s1r.Font.Underline = WdUnderline.wdUnderlineSingle;
            p.Range.InsertParagraphAfter();
            Range = p.Range;
        }

        // Tạo câu hỏi con
        static void CreateSubQuestion(XmlElement node, int ItemId)
        {
            object r = Range;
            Microsoft.Office.Interop.Word.Paragraph p = Doc.Paragraphs.Add(ref r);
            // Sub-questions of a reading passage are labeled with the question label in
            // parentheses, such as "(Câu 4)" plus a no-break space, followed by the question text.
            SetContent(p.Range, string.Format(IndexLabel, string.Format(QuestionLabel, ItemId)) + node.GetAttribute("Question"));
            p.Range.InsertParagraphAfter();
            Range = p.Range;
        }

        //---------------------------
        // Tạo nội dung câu hỏi
        //---------------------------
        static void CreateQuestionContent(XmlElement node, int ItemId)
        {
            object r = Range;
            string s = node.GetAttribute("Content");
            // An empty Content attribute writes nothing and leaves Range unchanged.
            if (s == "")
            {
                return;
            }
            Microsoft.Office.Interop.Word.Paragraph p = Doc.Paragraphs.Add(ref r);
            // Content of the form "[img]path,height" inserts a picture. Its scale becomes the
            // smaller of its current scale and height / Height × 100, so a height of 100 for a
            // picture 200 points high gives at most 50. Without a height the scale is 50.
            if (s.StartsWith("[img]"))
            {
                p.Range.Text = "";
                string[] ss = s.Substring(5).Split(',');
                Microsoft.Office.Interop.Word.InlineShape ils = LocalData.CreatePicture(ss[0].Trim(), Doc, p.Range, false);
                ils.ScaleHeight = ils.ScaleWidth = ss.Length > 1 ? Math.Min(ils.ScaleHeight, (int.Parse(ss[1].Trim()) / ils.Height) * 100) : 50;
            }
            else
            {
                // Real newlines are turned into the backslash-n marker so the text stays in one
                // paragraph while equations, tags and blanks are processed. BreakParagraph
                // converts the markers afterwards, and BuildUp runs only after all text edits are
                // done.
                p.Range.Text = s.Replace("\r\n", "\\n").Replace("\r", "\\n").Replace("\n", "\\n");
                Microsoft.Office.Interop.Word.OMaths ms = RenderEquation(p.Range);
                RenderScript(p.Range);
                RenderBlankCell(p.Range, node, ItemId);
                BreakParagraph(p.Range);
                ms.BuildUp();
            }
            p.Range.InsertParagraphAfter();
            // Indents the paragraph at the start of the previous Range by one tab stop, before
            // Range moves to the content paragraph.
            SubRange(Range, 0, 0).ParagraphFormat.TabIndent(1);
            Range = p.Range;
        }

        //---------------------------
        // Bảng cho câu hỏi trắc nghiệm
        //---------------------------
        static void CreateChoice(XmlElement node, int ItemId)
        {
            object r = Range;
            // Lays the options out in a table with Columns columns (default 1), filled row by row.
            // Rows rounds up, so 5 answers in 2 columns need 3 rows.
            int AnsNum = AnswerCount(node, "Answer"), Columns;
            string cols = node.GetAttribute("Columns");
            Columns = cols == "" ? 1 : int.Parse(cols);
            // Offset is 1 when there is no Question text. An extra first column, 72 points wide,
            // then carries the question label.
            int Rows = (AnsNum + Columns - 1) / Columns, Offset = node.GetAttribute("Question") == "" ? 1 : 0;
            Microsoft.Office.Interop.Word.Paragraph p = Doc.Paragraphs.Add(ref r);
            Microsoft.Office.Interop.Word.Table t = Doc.Tables.Add(p.Range, Rows, Columns + Offset, ref missing, ref missing);
            // Pad is the number of rows the new table has beyond Rows. Cell rows are shifted by
            // Pad so the options land in the last Rows rows.
            int Pad = t.Rows.Count - Rows;
            if (Offset == 0)
            {
                t.Range.ParagraphFormat.TabIndent(1);
            }
            else
            {
                Microsoft.Office.Interop.Word.Range lb = t.Cell(1 + Pad, 1).Range;
                lb.Text = string.Format(QuestionLabel, ItemId) + ":";
                lb.Font.Bold = 1;
                lb.Font.Underline = WdUnderline.wdUnderlineSingle;
                for (int y = 1; y <= Rows; y++)
                {
                    t.Cell(y + Pad, 1).SetWidth(72, WdRulerStyle.wdAdjustSameWidth);
                }
            }
            for (int pos = 0; pos < AnsNum; pos++)
            {
                // Option pos 4 (E) with 2 columns goes to row 3, column 1, before Pad and Offset
                // are added.
                CreateOption(node, pos + 1, t.Cell(pos / Columns + 1 + Pad, pos % Columns + 1 + Offset).Range); // row = pos / Columns + 1, col = pos % Columns + 1
            }
            Range = p.Range;
        }

        //---------------------------
        // Bảng cho câu hỏi đúng/sai
        //---------------------------
        static void CreateTrueFalse(XmlElement node, int ItemId)
        {
            // Turns the node into a two-option choice (Đúng/Sai) on one row of four columns;
            // Result "true" or "1" maps to option 1 and anything else to 2. The attributes are
            // written back into the XML, and the answer-key pass reads the same node, so its
            // stored "1" or "2" maps to itself.
            node.SetAttribute("Answer1", "Đúng");
            node.SetAttribute("Answer2", "Sai");
            node.SetAttribute("Columns", "4");
            node.SetAttribute("Result", node.GetAttribute("Result") == "true" || node.GetAttribute("Result") == "1" ? "1" : "2");
            CreateChoice(node, ItemId);
        }

        // Thêm dòng trống trang trí cho bảng biểu
        static void InsertTableMargin(Microsoft.Office.Interop.Word.Paragraph pTable)
        {
            // Adds a paragraph after the table's paragraph and shrinks the first character of the
            // captured range to 1 point, leaving a thin spacer line.
            Microsoft.Office.Interop.Word.Range r = pTable.Range;
            pTable.Range.InsertParagraphAfter();
            SubRange(r, 0, 1).Font.Size = 1;
        }

        //---------------------------
        // Tạo ô chọn nhanh cho câu hỏi điền vào chỗ trồng
        //---------------------------
        static void CreateBlankChoice(XmlElement node, int ItemId)
        {
            object r = Range;
            Microsoft.Office.Interop.Word.Paragraph p = Doc.Paragraphs.Add(ref r);
            // One table row per child. Column 1 holds the right-aligned number, and columns 2 to 5
            // hold the child's Answer1 to Answer4 as A to D; every column is 36 points wide.
            Microsoft.Office.Interop.Word.Table t = Doc.Tables.Add(p.Range, node.ChildNodes.Count, 5, ref missing, ref missing);
            t.Columns.SetWidth(36, WdRulerStyle.wdAdjustSameWidth);
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                XmlElement item = (XmlElement)node.ChildNodes[i];
                Microsoft.Office.Interop.Word.Cell Options = t.Cell(i + 1, 1);
                Options.Range.Text = string.Format(IndexLabel, ItemId);
                Options.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                for (int j = 0; j < 4; j++)
                {
                    CreateOption(item, j + 1, t.Cell(i + 1, j + 2).Range);
                }
                // ItemId increases with each row, so the children are numbered consecutively from
                // the group's first id.
                ItemId++;
            }
            Range = p.Range;
        }

        //---------------------------
        // Bảng đáp án
        //---------------------------
        static void CreateItemBoard(XmlElement node, string ItemName)
        {
            object r = Range;
            // Lists the options ItemName1, ItemName2 and so on as "(A)  text", four per row in
            // columns 2 to 5, with column 1 left empty as an indent. The row count is (AnsNum − 1)
            // / 4 + 1, so 6 options take 2 rows with option 5 at row 2, column 2. With no options,
            // integer division still gives one row.
            int AnsNum = AnswerCount(node, ItemName);
            Microsoft.Office.Interop.Word.Paragraph p = Doc.Paragraphs.Add(ref r);
            Microsoft.Office.Interop.Word.Table t = Doc.Tables.Add(p.Range, (AnsNum - 1) / 4 + 1, 5, ref missing, ref missing);
            t.Columns.SetWidth(36, WdRulerStyle.wdAdjustSameWidth);
            for (int i = 0; i < AnsNum; i++)
            {
                Microsoft.Office.Interop.Word.Cell Cell = t.Cell(i / 4 + 1, i % 4 + 2);
                SetContent(Cell.Range, string.Format(ItemLabel, (char)(i + 65), node.GetAttribute(ItemName + (i + 1))));
            }
            // Draws a single-line box around columns 2 to the last: top of the first row, bottom
            // of the last row, left of column 2 and right of the last column.
            for (int k = 2; k <= t.Columns.Count; k++)
            {
                t.Cell(1, k).Borders[WdBorderType.wdBorderTop].LineStyle = WdLineStyle.wdLineStyleSingle;
            }
            for (int k = 2; k <= t.Columns.Count; k++)
            {
                t.Cell(t.Rows.Count, k).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleSingle;
            }
            for (int k = 1; k <= t.Rows.Count; k++)
            {
                t.Cell(k, 2).Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleSingle;
            }
            for (int k = 1; k <= t.Rows.Count; k++)
            {
                t.Cell(k, t.Columns.Count).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleSingle;
            }
            InsertTableMargin(p);
            Range = p.Range;
        }

        static void CreateChoiceBoard(XmlElement node, int AnsNum, int StartItem)
        {
            object r = Range;
            // One row per child: a 36-point empty column, the numbered child Content, and a
            // lettered choice row from GenOptionId that uses the child's Result as the answer. The
            // content column gets what remains of PageWidth after 36 + 18 points and 24 points per
            // option.
            int ItemNum = node.ChildNodes.Count;
            Microsoft.Office.Interop.Word.Paragraph p = Doc.Paragraphs.Add(ref r);
            Microsoft.Office.Interop.Word.Table t = Doc.Tables.Add(p.Range, ItemNum, 3, ref missing, ref missing);
            t.Columns[1].SetWidth(36, WdRulerStyle.wdAdjustSameWidth);
            t.Columns[2].SetWidth(PageWidth - 36 - 18 - 24 * AnsNum, WdRulerStyle.wdAdjustSameWidth); // Dòng câu hỏi rất dài
            for (int i = 0; i < ItemNum; i++)
            {
                XmlElement item = (XmlElement)node.ChildNodes[i];
                Microsoft.Office.Interop.Word.Range Item = t.Cell(i + 1, 2).Range;
                // Rows are numbered from 1 within the board, while the choice ids continue from
                // StartItem.
                string ItemNo = string.Format("{0}.", i + 1);
                SetContent(Item, ItemNo + " " + item.GetAttribute("Content"));
                SubRange(Item, 0, ItemNo.Length).Font.Bold = 1;
                Microsoft.Office.Interop.Word.Range OptionsR = t.Cell(i + 1, 3).Range;
                GenOptionId(OptionsR, AnsNum, StartItem + i, int.Parse(item.GetAttribute("Result")), 'A');
                OptionsR.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                OptionsR.ParagraphFormat.RightIndent = -6;
                // Dotted lines separate the rows; the last row gets none.
                if (i != ItemNum - 1)
                {
                    Item.Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleDot;
                    OptionsR.Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleDot;
                }
            }
            InsertTableMargin(p);
            Range = p.Range;
        }

        static void CreateWireBoard(XmlElement node, string ItemName, int StartId)
        {
            object r = Range;
            // Matching table with one row per option. Column 2 holds the child items, column 3
            // their id and a bullet, column 4 the correct letter in the answer key, and column 5
            // the options as "• (A)  text". Column 2 is half of PageWidth minus 144 points.
            int AnsNum = AnswerCount(node, ItemName);
            Microsoft.Office.Interop.Word.Paragraph p = Doc.Paragraphs.Add(ref r);
            Microsoft.Office.Interop.Word.Table t = Doc.Tables.Add(p.Range, AnsNum, 5, ref missing, ref missing);
            t.Columns[1].SetWidth(36, WdRulerStyle.wdAdjustSameWidth);
            t.Columns[2].SetWidth((PageWidth - 36 - 36 - 72) / 2, WdRulerStyle.wdAdjustSameWidth); // Dòng câu hỏi rất dài
            t.Columns[3].SetWidth(36, WdRulerStyle.wdAdjustSameWidth);
            t.Columns[4].SetWidth(72, WdRulerStyle.wdAdjustSameWidth);
            for (int i = 0; i < AnsNum; i++)
            {
                // Rows past the number of children hold only an option, so there can be more
                // options than items.
                if (i < node.ChildNodes.Count)
                {
                    XmlElement item = (XmlElement)node.ChildNodes[i];
                    Microsoft.Office.Interop.Word.Range Item = t.Cell(i + 1, 2).Range;
                    SetContent(Item, item.GetAttribute("Content"));
                    Microsoft.Office.Interop.Word.Range Enum = t.Cell(i + 1, 3).Range;
                    Enum.Text = string.Format(IndexLabel, i + StartId) + "•";
                    Enum.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                    Enum.ParagraphFormat.RightIndent = -6;
                    if (i < node.ChildNodes.Count - 1)
                    {
                        Item.Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleDot;
                        Enum.Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleDot;
                    }
                    if (ShowResult == true)
                    {
                        Microsoft.Office.Interop.Word.Range Result = t.Cell(i + 1, 4).Range;
                        // Result is a 1-based option number turned into a letter, so 2 gives
                        // "(B)".
                        Result.Text = string.Format(IndexLabel, (char)(int.Parse(item.GetAttribute("Result")) + 64));
                        SetHighlight(Result);
                    }
                }
                Microsoft.Office.Interop.Word.Range Option = t.Cell(i + 1, 5).Range;
                SetContent(Option, "• " + string.Format(ItemLabel, (char)(i + 65), node.GetAttribute(ItemName + (i + 1))));
                Option.ParagraphFormat.LeftIndent = -6;
                if (i < AnsNum - 1)
                {
                    Option.Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleDot;
                }
            }
            Range = p.Range;
        }

        static void CreateDragMatching(XmlElement node, string ItemName, int StartId)
        {
            // The options board is written first, then the item board whose rows refer to those
            // options by letter.
            CreateItemBoard(node, ItemName);
            CreateChoiceBoard(node, AnswerCount(node, ItemName), StartId);
        }
        static void CreateEmptyLines(XmlElement node)
        {
            // Lines gives the number of writing lines. Each line is a single tab whose dot leader
            // runs to the right margin.
            int Lines = int.Parse(node.GetAttribute("Lines"));
            for (int i = 0; i < Lines; i++)
            {
                Microsoft.Office.Interop.Word.Range r = CreateText("\t", 0, 0, 0);
                float[] tabSpaces;
                tabSpaces = new float[] { PageWidth };
                RenderTabSpace(r, tabSpaces);
            }
        }

        void CreateTestContent(XmlElement Content, int ItemId, bool SubTest)
        {
            // Walks the children of Content in order, writing each question and then its
            // type-specific body. ItemId is the number of the current question.
            string lastTitle = "";
            if (!SubTest)
            {
                // Only the top-level call drives the progress bar, one step per child.
                prgGeneration.Maximum = Content.ChildNodes.Count;
            }
            for (int i = 0; i < Content.ChildNodes.Count; i++)
            {
                if (!SubTest)
                {
                    prgGeneration.Value = i;
                }
                XmlElement node = (XmlElement)Content.ChildNodes[i];
                // A group's numbers run from ItemId to LastId, so ItemId 3 with 4 children gives
                // LastId 6.
                int LastId = ItemId + node.ChildNodes.Count - 1;
                string Type = node.GetAttribute("Type"), TitleId = node.GetAttribute("TitleId");
                // A group heading is written when the Type and TitleId pair differs from the
                // previous child's. Its text is Content's "{Type}-title-{TitleId}" attribute
                // formatted with ItemId and LastId. A missing attribute yields an empty string, so
                // CreateText writes nothing and returns null.
                if (lastTitle != Type + "_" + TitleId)
                {
                    Microsoft.Office.Interop.Word.Range r = CreateText(string.Format(Content.GetAttribute(Type + "-title-" + TitleId), ItemId, LastId), 1, 1, 0);
                    if (r != null)
                    {
                        r.Font.ColorIndex = WdColorIndex.wdDarkRed;
                    }
                }
                lastTitle = Type + "_" + TitleId;
                if (!SubTest)
                {
                    CreateQuestion(node, ItemId, LastId);
                }
                else
                {
                    CreateSubQuestion(node, ItemId);
                }
                if (Type == "blank-matching")
                {
                    CreateItemBoard(node, "Answer");
                }
                CreateQuestionContent(node, ItemId);
                if (Type == "writing")
                {
                    CreateEmptyLines(node);
                }
                // An empty Type is treated as a choice question.
                if (Type == "choice" || Type == "")
                {
                    CreateChoice(node, ItemId);
                }
                if (Type == "true-false")
                {
                    CreateTrueFalse(node, ItemId);
                }
                // A reading passage recurses with SubTest set, so its children are written as
                // sub-questions numbered from the same ItemId.
                if (Type == "reading")
                {
                    CreateTestContent(node, ItemId, true);
                }
                if (Type == "matching")
                {
                    CreateWireBoard(node, "Answer", ItemId);
                }
                if (Type == "drag-matching" || Type == "sequencing")
                {
                    CreateDragMatching(node, "Answer", ItemId);
                }
                if (Type == "blank-choice" || Type == "filter")
                {
                    CreateBlankChoice(node, ItemId);
                }
                // A question without children uses one number, and a group uses one per child.
                // After the example above, the next question is numbered 7.
                ItemId += Math.Max(node.ChildNodes.Count, 1);
            }
        }

        private void GenTestDlg_Load(object sender, EventArgs e)
        {
            // Showing the form before generating lets the progress label and bar appear.
            // Generation runs synchronously, and the dialog closes itself when it is done.
            this.Visible = true;
            Generate();
            this.Close();
        }


    }
}
