using System;

/*****
 * 데이터 저장 처리 중 발생하는 Exception
 */

public class SavingNotSupportException : Exception
{
    /// <summary>
    /// Thrown when saved data is in an unsupported form.
    /// </summary>
    public SavingNotSupportException()
    {
    }
}

public class SavingCorruptException : Exception
{
    /// <summary>
    /// Thrown when saved data is damaged.
    /// </summary>
    public SavingCorruptException()
    {
    }
}
