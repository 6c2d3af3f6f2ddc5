/// <summary>
/// Delegate type for methods taking one string and returning nothing.
/// </summary>
public delegate void ExampleDelegate(string parameter);
