/// <summary>
/// Category JSON of the MercadoLibre API (/categories/{code}); only the permalink is read
/// </summary>
public class CategoryClassAPI
{
    public string permalink { get; set; }
}
