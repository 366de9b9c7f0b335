// Runs against the local broker set up by scripts/setup-rabbitmq.sh.
using System;
using System.Collections.Concurrent;
using System.IO;
using Fenvalin.RabbitMQ;
using Xunit;

/// <summary>
/// Subscribes two inboxes once for the whole test class through IClassFixture: one on this
/// machine's MAC router, one on another router.
/// </summary>
public class Inboxes
{
    /// <summary>
    /// Collects delivered messages in a BlockingCollection so tests can wait for them with a
    /// timeout.
    /// </summary>
    public class Inbox : IProcessMessage
    {
        public readonly BlockingCollection<UploadMessage> Received = new BlockingCollection<UploadMessage>();

        public void ProcessMsg(UploadMessage msg) => Received.Add(msg);
    }

    public readonly Inbox Mine = Subscribe(RabbitMqHelper.GetMachineMac());
    public readonly Inbox Other = Subscribe("another-topic");

    static Inbox Subscribe(string router)
    {
        var inbox = new Inbox();
        RabbitMqHelper.Subscribe(new UploadMessage { MessageRouter = router }, inbox);
        return inbox;
    }
}

public class RabbitMqHelperTests : IClassFixture<Inboxes>
{
    private readonly Inboxes inboxes;

    public RabbitMqHelperTests(Inboxes inboxes)
    {
        this.inboxes = inboxes;
    }

    [Fact]
    public void PublishedMessageReachesSubscriberOfItsRouter()
    {
        // Ids are compared later, so other messages already queued for this router are skipped.
        var sent = new UploadMessage("course-1", "batch-1", "/images/batch-1");
        RabbitMqHelper.Publish(sent);
        UploadMessage got;
        do
            Assert.True(inboxes.Mine.Received.TryTake(out got, 10000), "no message received");
        while (got.MessageId != sent.MessageId);
        // Publish routes to this machine's MAC.
        Assert.Equal(RabbitMqHelper.GetMachineMac(), got.MessageRouter);
        Assert.Equal(new[] { sent.ExamCourseId, sent.BatchId, sent.ImagesPath, sent.CreationTime },
            new[] { got.ExamCourseId, got.BatchId, got.ImagesPath, got.CreationTime });
    }

    [Fact]
    public void SubscriberOnAnotherTopicGetsNothing()
    {
        RabbitMqHelper.PublishMsg("course-2", "batch-2", "/images/batch-2");
        // Nothing published must reach the other router within three seconds.
        Assert.False(inboxes.Other.Received.TryTake(out _, 3000));
    }

    [Theory]
    [InlineData("key=\"RabbitMQHostPort\"", "key=\"Unused\"", typeof(ArgumentNullException))]
    [InlineData("value=\"5672\"", "value=\"not-a-port\"", typeof(FormatException))]
    public void MissingOrBadPortThrowsBeforeConnecting(string find, string replace, Type expected)
    {
        // Mono's AppSettings can't be changed in-process, so this runs in an AppDomain with an edited config.
        var setup = AppDomain.CurrentDomain.SetupInformation;
        // AppSettings can't be edited in-process here, so an edited copy of the config is written
        // to a temp file.
        var config = Path.GetTempFileName();
        File.WriteAllText(config, File.ReadAllText(setup.ConfigurationFile).Replace(find, replace));
        setup.ConfigurationFile = config;
        // The new domain reads that copy, so only it sees the renamed key or the bad port.
        var domain = AppDomain.CreateDomain("port", null, setup);
        try
        {
            // The exception must be thrown inside the domain before any connection is made.
            Assert.Throws(expected, () => domain.DoCallBack(Publish));
        }
        finally
        {
            // The domain is unloaded and the temp file deleted even if the assertion fails.
            AppDomain.Unload(domain);
            File.Delete(config);
        }
    }

    static void Publish() => RabbitMqHelper.PublishMsg("c", "b", "p");
}
