using System.Windows.Forms;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestFramework("DalviTec.Tests.UiFirst", "DalviTec.Tests")]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalviTec.Tests
{
    /// <summary>
    /// Windows Forms (GTK2) has to start before OpenCV (GTK3) is loaded, as in the program.
    /// </summary>
    public class UiFirst : XunitTestFramework
    {
        public UiFirst(IMessageSink sink) : base(sink)
        {
            new Control().Dispose();
        }
    }
}
