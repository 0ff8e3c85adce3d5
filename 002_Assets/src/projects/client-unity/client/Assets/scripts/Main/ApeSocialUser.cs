namespace pelvotro.social
{
    /// <summary>The player signed in to the platform's social service.</summary>
    public class ApeSocialUser
    {
        public readonly string id;
        public readonly string name;

        public ApeSocialUser(string id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public override string ToString()
        {
            return "ApeSocialUser " + id + " " + name;
        }
    }
}
