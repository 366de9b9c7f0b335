/*
 * Checks that UploadMessage refuses an empty or blank course, batch or path, with the matching
 * message carried in ParamName.
 */
using System;
using Fenvalin.RabbitMQ;
using Xunit;

public class UploadMessageTests
{
    [Theory]
    [InlineData("", "b", "p", "考试科目Id不能为空！")]
    [InlineData("c", "\t", "p", "批次Id不能为空！")]
    [InlineData("c", "b", "  ", "图片路径不能为空！")]
    public void RefusesEmptyOrBlankFields(string course, string batch, string path, string message)
    {
        var e = Assert.Throws<ArgumentNullException>(() => new UploadMessage(course, batch, path));
        Assert.Equal(message, e.ParamName);
    }
}
