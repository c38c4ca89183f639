// Stand-in for the Facebook Unity SDK's FBResult (legacy global API): the outcome passed to a FacebookDelegate.
public class FBResult
{
	public FBResult(string error)
	{
		Error = error;
	}

	public string Error { get; private set; }
}
