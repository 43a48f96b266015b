using System;

/// <summary>
/// What the message store holds, read at one moment by MessageDAO.MessageStatistics: the newest
/// id downloaded for each box (the point the next download asks the server to go on from) and
/// the number of stored rows behind each list's page count. The inbox list shows player and
/// system mail together, so its count covers both.
/// </summary>
[Serializable]
public class MessageStatistics
{
	private int inboxCount;
	private int outboxCount;
	private int reportCount;

	private int inboxMaxId;
	private int sysMaxId;
	private int outboxMaxId;
	private int reportMaxId;

	public MessageStatistics(int inboxCount, int outboxCount, int reportCount, int inboxMaxId, int sysMaxId, int outboxMaxId, int reportMaxId)
	{
		this.inboxCount = inboxCount;
		this.outboxCount = outboxCount;
		this.reportCount = reportCount;
		this.inboxMaxId = inboxMaxId;
		this.sysMaxId = sysMaxId;
		this.outboxMaxId = outboxMaxId;
		this.reportMaxId = reportMaxId;
	}

	public int InboxMaxId
	{
		get { return inboxMaxId; }
	}

	public int SysMaxId
	{
		get { return sysMaxId; }
	}

	public int OutboxMaxId
	{
		get { return outboxMaxId; }
	}

	public int ReportMaxId
	{
		get { return reportMaxId; }
	}

	public virtual int InboxPageCount(int pageSize)
	{
		return PageCount(inboxCount, pageSize);
	}

	public virtual int OutboxPageCount(int pageSize)
	{
		return PageCount(outboxCount, pageSize);
	}

	public virtual int ReportPageCount(int pageSize)
	{
		return PageCount(reportCount, pageSize);
	}

	// Pages of pageSize rows, the last one possibly short: 21 rows at 10 a page make 3 pages.
	private static int PageCount(int count, int pageSize)
	{
		return (count + pageSize - 1) / pageSize;
	}
}
