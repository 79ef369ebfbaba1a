/*
 * A sealed ActorBase subclass holding an integer state, starting at zero, with new options and
 * context objects.
 */
namespace ApiServerActors
{
    internal sealed class DemoActor : ActorBase
    {
        public int state;
        public ActorOptions Options = new ActorOptions();
        public ActorContext context = new ActorContext();
        public DemoActor()
        {
            state = 0;
        }
    }
}
