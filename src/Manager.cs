/// <summary>
/// Base class of every manager that AppFacade adds to the GameManager object.
/// </summary>
public class Manager : Base {
}
