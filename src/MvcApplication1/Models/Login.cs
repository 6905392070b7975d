/*
 * Name and password pair that login compares against the stored Logins rows.
 */
namespace MvcApplication1.Models
{
    public class Login
    {
        public int Id { get; set; }
        public string name { get; set; }
        public string password { get; set; }
    }
}
