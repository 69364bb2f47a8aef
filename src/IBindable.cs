/// <summary>
/// Controls that the local player's PlayerComponents binds at Start.
/// </summary>
public interface IBindable
{
    void Bind();
    void Unbind();
}
