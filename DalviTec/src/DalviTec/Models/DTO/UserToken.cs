global using DalviTec.Models.DTO;

namespace DalviTec.Models.DTO
{
    /// <summary>
    /// /token 返回的令牌
    /// </summary>
    public class UserToken
    {
        public string access_token { get; set; }
    }
}
