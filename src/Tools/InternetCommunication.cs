/*
 * Sends a fixed JSON body with sample contact fields to a fixed HTTP endpoint and returns the
 * response body as text. It uses one static HttpClient shared by all calls.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace anyPDF.Tools
{
    public class InternetCommunication
    {
        private readonly static HttpClient client = new HttpClient();

        public static async Task<string> TestAsync()
        {
            StringContent content = new StringContent("{\"name\": \"John Doe\",\"email\": \"john.doe@example.com\",\"contact_number\": \"7897897891\",\"message\": \"Example eMail\",\"mid\": \"2754\"}", Encoding.UTF8, "application/json");
            HttpResponseMessage result = await client.PostAsync("https://www.shop.example/index.php?route=extension/opencart/mail/mail", content);
            return await result.Content.ReadAsStringAsync();
        }
    }
}
