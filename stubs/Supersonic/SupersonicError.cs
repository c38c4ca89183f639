// Stand-in for the Supersonic (ironSource) ads SDK's SupersonicError (an error code and its description).
public class SupersonicError
{
	readonly int m_Code;
	readonly string m_Description;

	public int getErrorCode() { return m_Code; }
	public string getDescription() { return m_Description; }
}
