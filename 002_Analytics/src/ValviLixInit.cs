/*
 * Singleton component that builds the analytics pipeline and survives scene loads. Logged records
 * go through a DualAnalyticsLogger into two in-memory queues. Every few seconds a BackgroundWorker
 * swaps in fresh in-memory queues under a lock and merges the old ones into a file-backed queue
 * per destination. Each file queue is drained by its own Dispatcher, which its own Scheduler
 * triggers 15 seconds after Awake and every 15 seconds after that.
 */
using System;
using ValviLix.Analytics;
using System.IO;
using UnityEngine;
using System.ComponentModel;
using ValviLix.External.Analytics;

public class ValviLixInit : MonoSingleton<ValviLixInit>
{
	private const int START_SCHEDULER_DELAY = 15;
	private const int RECURRING_SCHEDULER_FREQUENCY = 15; // seconds
	/// <summary>
	/// Applies to each in-memory queue, and these are replaced at every swap, so it caps the data
	/// logged per swap interval, not the file queues.
	/// </summary>
	private const int MAX_QUEUE_SIZE_IN_BYTES = 10 * 1024 * 1024; // 10MB
	private const int BUFFER_SWAP_FREQUENCY = 5; // seconds

	public IAnalyticsLogger AnalyticsLogger;
	public ValviLix.External.Analytics.Dispatcher PlayFabDispatcher;
	private Scheduler playFabScheduler;

	private IAnalyticsRecordQueue playFabQueue;

	private IAnalyticsRecordQueue playFabInMemoryQueue;
	private IAnalyticsSender playFabSender;
	public ValviLix.External.Analytics.Dispatcher ValviLixDispatcher;
	private Scheduler valviLixScheduler;

	private IAnalyticsRecordQueue valviLixQueue;

	private IAnalyticsRecordQueue valviLixInMemoryQueue;
	private IAnalyticsSender valviLixSender;

	private BackgroundWorker bufferSwapBackgroundWorker = new BackgroundWorker ();
	private float nextBufferSwapRunTime;
	/// <summary>
	/// Serializes Log against the swap, so a record is always logged into the queues of the current
	/// logger and never into queues already taken for merging.
	/// </summary>
	private object bufferSwapLock = new object ();

	protected ValviLixInit ()
	{
	}

	void Awake ()
	{
		DontDestroyOnLoad (this);
		DontDestroyOnLoad (gameObject);

		playFabInMemoryQueue = new InMemoryAnalyticsRecordQueue ();
		valviLixInMemoryQueue = new InMemoryAnalyticsRecordQueue ();

		string dataPath = getDataPath ();
		playFabQueue = new FileAnalyticsRecordQueue (dataPath, "analytics-queue-playfab", new JsonFxAnalyticsRecordSerializer ());
		valviLixQueue = new FileAnalyticsRecordQueue (dataPath, "analytics-queue-valvilix", new JsonFxAnalyticsRecordSerializer ());

		AnalyticsLogger = new DualAnalyticsLogger (playFabInMemoryQueue, valviLixInMemoryQueue, MAX_QUEUE_SIZE_IN_BYTES);

		// Two separate Scheduler components are needed because each one holds only one task.
		playFabScheduler = gameObject.AddComponent<Scheduler> ();
		valviLixScheduler = gameObject.AddComponent<Scheduler> ();

		playFabSender = new PlayFabAnalyticsSender ();
		PlayFabDispatcher = new ValviLix.External.Analytics.Dispatcher (playFabSender, playFabQueue, playFabScheduler, new JsonFxAnalyticsRecordSerializer ());

		// The ValviLix sender is added as a component because it starts coroutines, while the
		// PlayFab sender is a plain object.
		valviLixSender = gameObject.AddComponent<ValviLixAnalyticsSender> ();
		((ValviLixAnalyticsSender)valviLixSender).SetAnalyticsRecordSerializer (new JsonFxAnalyticsRecordSerializer ());
		ValviLixDispatcher = new ValviLix.External.Analytics.Dispatcher (valviLixSender, valviLixQueue, valviLixScheduler, new JsonFxAnalyticsRecordSerializer ());

		playFabScheduler.Schedule (PlayFabDispatcher, START_SCHEDULER_DELAY, RECURRING_SCHEDULER_FREQUENCY);
		valviLixScheduler.Schedule (ValviLixDispatcher, START_SCHEDULER_DELAY, RECURRING_SCHEDULER_FREQUENCY);

		nextBufferSwapRunTime = Time.time + BUFFER_SWAP_FREQUENCY;

		bufferSwapBackgroundWorker.DoWork += BufferSwapBackgroundWorker_DoWork;
		LogEmitter.Emitted += LogEmitted;
	}
		
	public void LogAnalyticsRecord (IAnalyticsRecord record)
	{
		lock (bufferSwapLock) {
			AnalyticsLogger.Log (record);
		}
	}

	private string getDataPath ()
	{
		// For example, a persistent data path of /data/app becomes /data/app/Valvilix on systems
		// whose separator is '/'.
		string directory = Application.persistentDataPath + Path.DirectorySeparatorChar + "Valvilix";

		if (!(Directory.Exists (directory))) {
			Directory.CreateDirectory (directory);
		}
		return directory;
	}

	private void LogEmitted (string message, EventArgs e)
	{
		UnityEngine.Debug.Log (message);
	}

	void Update ()
	{
		if (Time.time > nextBufferSwapRunTime) {
			// The next run time advances even when the worker is still busy, so a swap that
			// overlaps is skipped instead of retried every frame.
			nextBufferSwapRunTime = Time.time + BUFFER_SWAP_FREQUENCY;
			if (!bufferSwapBackgroundWorker.IsBusy) {
				bufferSwapBackgroundWorker.RunWorkerAsync ();
			}
		}
	}

	/// <summary>
	/// Runs on a BackgroundWorker thread, away from Unity's main thread.
	/// </summary>
	private void BufferSwapBackgroundWorker_DoWork (System.Object sender, DoWorkEventArgs e)
	{
		RotateQueueBuffer ();
	}

	private void RotateQueueBuffer ()
	{
		IAnalyticsRecordQueue inMemoryQueue1 = null;
		IAnalyticsRecordQueue inMemoryQueue2 = null;

		lock (bufferSwapLock) {
			inMemoryQueue1 = this.playFabInMemoryQueue;
			inMemoryQueue2 = this.valviLixInMemoryQueue;

			// The logger is rebuilt with the fresh queues because DualAnalyticsLogger keeps the
			// queue references it was built with.
			this.playFabInMemoryQueue = new InMemoryAnalyticsRecordQueue ();
			this.valviLixInMemoryQueue = new InMemoryAnalyticsRecordQueue ();
			AnalyticsLogger = new DualAnalyticsLogger (playFabInMemoryQueue, valviLixInMemoryQueue, MAX_QUEUE_SIZE_IN_BYTES);
		}

		// The merges run outside the lock, so logging is not held up by them, and the old queues
		// are no longer reachable from the logger.
		AnalyticsRecordQueueMerge.Merge (inMemoryQueue1, playFabQueue);
		AnalyticsRecordQueueMerge.Merge (inMemoryQueue2, valviLixQueue);
	}
}
