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
                // The bus is disposed after every single publish; EasyNetQ errors are
                // swallowed, so a failed send is silent.
                bus.GetRequiredService<IBus>().PubSub.PublishAsync(msg, x => x.WithTopic(msg.MessageRouter)).GetAwaiter().GetResult();
            }
            catch (EasyNetQException)
            {
            }
            finally
            {
                bus.DisposeAsync().AsTask().GetAwaiter().GetResult();
            }
        }

        public static void Subscribe(UploadMessage msg, IProcessMessage ipro)
        {
            // This bus is never disposed, so the subscription stays open for the life of the
            // process.
            var bus = BusBuilder.CreateMessageBus();
            try
            {
                bus.GetRequiredService<IBus>().PubSub.SubscribeAsync<UploadMessage>(msg.MessageRouter, ipro.ProcessMsg, x => x.WithTopic(msg.MessageRouter)).GetAwaiter().GetResult();
            }
            catch (EasyNetQException)
            {
            }
        }

        public static string GetMachineMac()
        {
             var macAddress = "";
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            // When several adapters are IP-enabled, the last one enumerated wins; with none, an
            // empty string is returned.
            foreach (ManagementObject mo in moc)
            {
                if ((bool)mo["IPEnabled"])
                {
                    macAddress = mo["MacAddress"].ToString();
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
