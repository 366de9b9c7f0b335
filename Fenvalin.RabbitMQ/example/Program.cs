// Subscribes on this machine's MAC, publishes one upload message from the arguments and prints it on arrival.
using System;
using System.Threading;
using Fenvalin.RabbitMQ;

class Program : IProcessMessage
{
    /// <summary>
    /// Set by ProcessMsg once a message of this run's batch arrives, and Main waits on it.
    /// </summary>
    private readonly ManualResetEventSlim received = new ManualResetEventSlim();
    private string batchId;

    public void ProcessMsg(UploadMessage msg)
    {
        Console.WriteLine("received id={0} course={1} batch={2} path={3} time={4} router={5}",
            msg.MessageId, msg.ExamCourseId, msg.BatchId, msg.ImagesPath, msg.CreationTime, msg.MessageRouter);
        // Messages of other batches are printed but do not end the wait.
        if (msg.BatchId == batchId)
            received.Set();
    }

    static int Main(string[] args)
    {
        if (args.Length != 3)
        {
            Console.Error.WriteLine("usage: Fenvalin.RabbitMQ.Example.exe <examCourseId> <batchId> <imagesPath>");
            return 2;
        }
        var program = new Program { batchId = args[1] };
        // Subscribes before publishing, with a MessageRouter equal to this machine's MAC.
        RabbitMqHelper.Subscribe(new UploadMessage { MessageRouter = RabbitMqHelper.GetMachineMac() }, program);
        RabbitMqHelper.PublishMsg(args[0], args[1], args[2]);
        // Exit codes: 0 when the batch arrives within 15 s, 1 on timeout, and 2 on a wrong
        // argument count.
        if (program.received.Wait(TimeSpan.FromSeconds(15)))
            return 0;
        Console.Error.WriteLine("no message received within 15 s");
        return 1;
    }
}
