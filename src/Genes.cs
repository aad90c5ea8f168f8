/// <summary>
/// Gene kind of a Crops asset.
/// </summary>
public enum Genes
{
    Normal, Hybrid
}
