namespace NetErrors
{
	/// <summary>
	/// Status codes that the Net share functions return.
	/// </summary>
	public enum NetError : uint
	{
		Success = 0,
		AccessDenied = 5,
		NotEnoughMemory = 8,
		InvalidParameter = 87,
		InvalidName = 123,
		InvalidLevel = 124,
		MoreData = 234,
		UnknownDevDir = 2116,
		RedirectedPath = 2117,
		DuplicateShare = 2118,
		BufTooSmall = 2123,
		NetNameNotFound = 2310,
		InvalidComputer = 2351
	}
}
