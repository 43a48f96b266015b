using System;

/// <summary>
/// The kinds of payment notice (Payment.Notice.type): the sales of the activity slots t1, t2 and
/// t3, and the blue light (the gems still to buy for its reward), which has no end.
/// </summary>
[Serializable]
public enum NoticeType
{
	BONUS1 = 1,
	BONUS2 = 2,
	OFFER3 = 3,
	HEART = 8
}
