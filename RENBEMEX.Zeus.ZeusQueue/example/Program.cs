// Puts each line of standard input on an AUTO_DEQUEUE background queue whose handler prints it,
// and closes the queue at the end of input.
using System;
using System.Threading;
using RENBEMEX.Zeus.ZeusQueue;

int enqueued = 0, printed = 0;
ZeusQueue queue = ZeusQueue.CreateQueue("Lines", true, ZEBUS_QUEUE_TYPE.AUTO_DEQUEUE, true);
queue.DataDequeueHandlerDelegateFunction = line =>
{
    Console.WriteLine("dequeued: " + line);
    Interlocked.Increment(ref printed);
};
string input;
while ((input = Console.ReadLine()) != null)
{
    queue.Enqueue(input);
    enqueued++;
}
SpinWait.SpinUntil(() => Volatile.Read(ref printed) == enqueued, 5000);
queue.Close();
ZeusQueue.RemoveQueue("Lines");
