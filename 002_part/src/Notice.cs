using System;

/// <summary>
/// A notice of the chat's notice row (seed "chatSales"): the same fields as a sale notice of the
/// main screen.
/// </summary>
[Serializable]
public class Notice : saleNotice
{
}
