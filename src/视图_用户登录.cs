/// <summary>The sign-in screen.</summary>
public class 视图_用户登录 : BaseViewModel<视图_用户登录>
{
}
