/// <summary>
/// 实体管理器：分配实体ID
/// </summary>
public class EntityManager : Singleton<EntityManager>
{
    private long currentId;

    /// <summary>
    /// ID 从 1 开始递增
    /// </summary>
    public long CreateID()
    {
        currentId++;
        return currentId;
    }
}
