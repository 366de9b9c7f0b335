/*
 * Holds one upload notification as plain string properties. The three-argument constructor rejects
 * blank inputs, then stamps a new id, the local creation time and a router taken from
 * RabbitMqHelper.GetMachineMac, which RabbitMqHelper then uses as the publish and subscribe topic.
 */
using System;
using System.Globalization;

namespace Fenvalin.RabbitMQ
{
    public class UploadMessage
    {
        /// <summary>
        /// 消息唯一编号
        /// </summary>
        public string MessageId { get; set; }

        /// <summary>
        /// 消息路由
        /// </summary>
        public string MessageRouter { get; set; }

        /// <summary>
        /// 考试科目Id
        /// </summary>
        public string ExamCourseId { get; set; }

        /// <summary>
        /// 批次Id
        /// </summary>
        public string BatchId { get; set; }

        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImagesPath { get; set; }

        /// <summary>
        /// 消息创建时间
        /// </summary>
        public string CreationTime { get; set; }

        /// <summary>
        /// Leaves every property null until it is set.
        /// </summary>
        public UploadMessage()
        {
        }


        /// <summary>
        /// 普通文本消息构造函数
        /// </summary>
        /// <param name="examCourseId">考试科目Id</param>
        /// <param name="batchId">批次Id</param>
        /// <param name="imagesPath">图片路径</param>
        public UploadMessage(string examCourseId, string batchId, string imagesPath)
        {
            // Whitespace-only text fails too, and the message text is passed as
            // ArgumentNullException's parameter name.
            if (string.IsNullOrWhiteSpace(examCourseId))
                throw new ArgumentNullException("考试科目Id不能为空！");

            if(string.IsNullOrWhiteSpace(batchId))
                throw new ArgumentNullException("批次Id不能为空！");

            if(string.IsNullOrWhiteSpace(imagesPath))
                throw new ArgumentNullException("图片路径不能为空！");
            // The "N" format gives 32 hex digits with no hyphens, which are then upper-cased.
            MessageId =  Guid.NewGuid().ToString("N").ToUpper();
            // This is the MAC of the last IP-enabled adapter, or an empty string when there is
            // none.
            MessageRouter = RabbitMqHelper.GetMachineMac();
            ExamCourseId = examCourseId;
            BatchId = batchId;
            ImagesPath = imagesPath;
            // The time is local, formatted by the invariant culture as MM/dd/yyyy HH:mm:ss.
            CreationTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
        }

    }
}
