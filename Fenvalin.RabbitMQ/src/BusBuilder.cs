using System;
using System.Configuration;
using EasyNetQ;
using Microsoft.Extensions.DependencyInjection;

namespace Fenvalin.RabbitMQ
{
    /// <summary>
    /// Builds a message bus
    /// </summary>
    public class BusBuilder
    {
        /// <summary>
        /// Creates an EasyNetQ message bus from the RabbitMQHost and
        /// RabbitMQHostPort application settings
        /// </summary>
        /// <returns>A provider holding the IBus; disposing it closes the connection</returns>
        public static ServiceProvider CreateMessageBus()
        {
            // Both settings are required; a missing or non-numeric port makes int.Parse throw
            // before any connection is attempted.
            string host = ConfigurationManager.AppSettings["RabbitMQHost"];
            int port = int.Parse(ConfigurationManager.AppSettings["RabbitMQHostPort"]);

            // The virtual host is fixed, so publishers and subscribers only meet inside
            // UploadQueue.
            string connectionString = string.Format("host={0}:{1};virtualHost=UploadQueue;username=YOUR_USERNAME;password=YOUR_PASSWORD", host, port);

            if (String.IsNullOrEmpty(connectionString))
            {
                throw new Exception(
                    "messageserver connection string is missing or empty");
            }

            // The caller owns the returned bus and must dispose it to close the connection.
            var services = new ServiceCollection();
            services.AddEasyNetQ(connectionString);
            return services.BuildServiceProvider();
        }
    }
}
