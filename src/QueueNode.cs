/// <summary>
/// A singly linked FIFO queue with a permanent empty head node: items join after tail and leave
/// from head.next. The queue is empty exactly when head and tail are the same node, and Count rises
/// and falls with each enqueue and dequeue.
/// </summary>
internal class SimpleQueueNode<T>
{
    public SimpleQueueNode<T>next;
    public T data;
    public SimpleQueueNode() { next = null; data = default(T); }
}
internal class SimpleQueue<T>
{
    public int Count { get; private set; }
    //声明为节点类型
    public SimpleQueueNode<T> head;
    public SimpleQueueNode<T> tail;
    public SimpleQueue() { head = new SimpleQueueNode<T>(); head.data = default(T); head.next = null; tail = head; }
    public void enqueue(SimpleQueueNode<T> node) { tail.next = node; node.next = null; tail = node; ++Count; }
    public SimpleQueueNode<T> dequeue()
    {
        if (head == tail)
        {
            return null;
        }
        SimpleQueueNode<T> node = head.next;
        head.next = node.next;
        --Count;
        // Removing the last item points tail back at the head node, restoring the state that the
        // head == tail emptiness test relies on.
        if (node == tail)
        {
            tail = head;
        }
        node.next = null;
        return node;
    }
    public SimpleQueueNode<T>get_first_node() { return head.next; }
}
