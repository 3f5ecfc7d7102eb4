namespace RENSAREN.CLSJVM.RefResolution;

/// <summary>
/// Represents the results of a find operation
/// </summary>
/// <typeparam name="T">The type of data found</typeparam>
public class FindResults<T>
{
    /// <summary>
    /// Initializes a new instance of the FindResults class
    /// </summary>
    /// <param name="data">The data found</param>
    /// <param name="container">The asset library containing the data</param>
    /// <param name="result">The query result status</param>
    public FindResults(T data, CodeAssetsLibrary? container, QueryResult result)
    {
        // Nothing is validated: Data may be a default value and Container null. Result is the only
        // status carried here.
        Data = data;
        Container = container;
        Result = result;
    }


    /// <summary>
    /// Gets or sets the data found
    /// </summary>
    public T Data { get; set; }


    /// <summary>
    /// Gets or sets the asset library containing the data
    /// </summary>
    public CodeAssetsLibrary? Container { get; set; }


    /// <summary>
    /// Gets or sets the query result status
    /// </summary>
    public QueryResult Result { get; set; }
}
