using System;

using System.Management;
using EasyNetQ;
using Microsoft.Extensions.DependencyInjection;

namespace Fenvalin.RabbitMQ
{
    public interface IProcessMessage
    {
        void ProcessMsg(UploadMessage msg);
    }

    public class RabbitMqHelper
    {
        public static void Publish(UploadMessage msg)
        {
            var bus = BusBuilder.CreateMessageBus();
            try
            {
                // The bus is disposed after every single publish; a failed send throws to the
                // caller.
                bus.GetRequiredService<IBus>().PubSub.PublishAsync(msg, x => x.WithTopic(msg.MessageRouter)).GetAwaiter().GetResult();
            }
            finally
            {
                bus.DisposeAsync().AsTask().GetAwaiter().GetResult();
            }
        }

        public static void Subscribe(UploadMessage msg, IProcessMessage ipro)
        {
            // This bus is not disposed once subscribed, so the subscription stays open for the
            // life of the process; a failed subscribe disposes it and throws to the caller.
            var bus = BusBuilder.CreateMessageBus();
            try
            {
                bus.GetRequiredService<IBus>().PubSub.SubscribeAsync<UploadMessage>(msg.MessageRouter, ipro.ProcessMsg, x => x.WithTopic(msg.MessageRouter)).GetAwaiter().GetResult();
            }
            catch
            {
                bus.DisposeAsync().AsTask().GetAwaiter().GetResult();
                throw;
            }
        }

        public static string GetMachineMac()
        {
             var macAddress = "";
            using (ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            using (ManagementObjectCollection moc = mc.GetInstances())
            {
                // When several adapters are IP-enabled, the last one enumerated wins; with none, an
                // empty string is returned.
                foreach (ManagementObject mo in moc)
                {
                    if ((bool)mo["IPEnabled"])
                    {
                        macAddress = mo["MacAddress"].ToString();
                    }
                    mo.Dispose();
                }
            }
            return macAddress;
        }

        public static void PublishMsg(string examCourseId, string batchId, string imagesPath)
        {
            var msg = new UploadMessage(examCourseId, batchId, imagesPath);
            Publish(msg);
        }
    }
}
