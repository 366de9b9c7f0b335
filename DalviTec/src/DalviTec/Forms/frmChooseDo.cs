namespace DalviTec.Forms
{
    /// <summary>
    /// 选做题框（FrameType 7），与考号区域的识别测试相同。
    /// </summary>
    public class frmChooseDo : frmTestOMR { }
}
