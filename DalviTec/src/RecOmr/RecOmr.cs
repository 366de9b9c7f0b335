/*
 * Stores the template frame and objective-question lists that ReadTplInfo is given, for later use
 * by the caller. The entity classes are plain property bags whose names follow upper-case column
 * names. No code in these types reads, checks or links the rows. RecOmrType has no members, and
 * OmrResultEntity carries only one string.
 */
using System.Collections.Generic;
using RecOmr.Entity;

namespace RecOmr
{
    /// <summary>
    /// 答题卡识别器：读入模板（框与客观题）
    /// </summary>
    public class RecOmr
    {
        public List<T_TPL_FRAME> TplFrames { get; private set; } = new List<T_TPL_FRAME>();
        public List<T_TPL_OBJECTIVE_QUESTIONS> TplObjectiveQuestions { get; private set; } = new List<T_TPL_OBJECTIVE_QUESTIONS>();

        /// <summary>
        /// Replaces both lists by reference without copying them, so later changes to the caller's
        /// lists show here. Passing null makes the property null in place of the empty list it
        /// starts with.
        /// </summary>
        public void ReadTplInfo(List<T_TPL_FRAME> frames, List<T_TPL_OBJECTIVE_QUESTIONS> objectiveQuestions)
        {
            TplFrames = frames;
            TplObjectiveQuestions = objectiveQuestions;
        }
    }
}

namespace RecOmr.Entity
{
    /// <summary>
    /// 识别类型，按编号使用
    /// </summary>
    public enum RecOmrType
    {
    }

    /// <summary>
    /// One template frame row: position X, Y and size WIDTH, HEIGHT with its page and serial
    /// numbers. SETTING is kept as raw text.
    /// </summary>
    public class T_TPL_FRAME
    {
        public string EXAM_COURSE_ID { get; set; }
        public string FRAME_ID { get; set; }
        public string FRAME_NAME { get; set; }
        public int FRAME_TYPE { get; set; }
        public int HEIGHT { get; set; }
        public int PAGE_NO { get; set; }
        public int SERIAL_NO { get; set; }
        public string SETTING { get; set; }
        public int WIDTH { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public string TPL_PATH { get; set; }
    }

    public class T_TPL_OBJECTIVE_QUESTIONS
    {
        public string ANSWERS { get; set; }
        /// <summary>
        /// FULL_SCORE is text while SCORE is a decimal, so the two are not converted into each
        /// other here.
        /// </summary>
        public string FULL_SCORE { get; set; }
        public int MARK_TYPE { get; set; }
        public decimal SCORE { get; set; }
        public string EXAM_COURSE_ID { get; set; }
        public string FRAME_ID { get; set; }
        public int IS_FRAME { get; set; }
        public int IS_VERTICAL { get; set; }
        public int OPTION_COUNT { get; set; }
        public int PAGE_NO { get; set; }
        public string QUESTIONS_ID { get; set; }
        public string QUESTIONS_NAME { get; set; }
        public int SERIAL_NO { get; set; }
        public int VALUE_TYPE { get; set; }
    }

    public class OmrResultEntity
    {
        public string Omr { get; set; }
    }
}
