// Server replacement of the app's API: the registration orders (form 1, form 2's parent-or-child answer, the birth year of forms 2 and 3). An order is never paid here.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public static partial class Routes
    {
        static void MapOrders(WebApplication app)
        {
            // The form in the body, the account in headers (APIRequest.SendOrder).
            foreach (var kind in new[] { "orderPackage", "orderPackageFlashSale", "orderPackageStep2", "orderPackageStep2FlashSale", "orderPackageStep2Parent" })
                app.MapPost("/api/" + kind, async (HttpContext c) => { return await Order(c, kind); });
        }

        static async System.Threading.Tasks.Task<IResult> Order(HttpContext c, string kind)
        {
            var store = StoreOf(c);
            var u = store.Authorize(Int(c, "userid"), H(c, "token"), H(c, "deviceid"));
            if (u == null) return Message(0, "Your session has expired. Please log in again.");
            var f = await Form(c);
            string V(string k) => f?[k].ToString() ?? "";
            var o = new Order
            {
                Kind = kind, Name = V("name"), Phone = V("phone"), Address = V("address"), PackageId = V("packageid"),
                Quantity = V("quantity"), YearOfBirth = V("yearofbirth"), ChildAge = V("childage"), IsParent = V("isparent"),
            };
            if (string.IsNullOrWhiteSpace(o.Name) || string.IsNullOrWhiteSpace(o.Phone)) return Message(0, "The name and the phone are needed.");
            if (kind.StartsWith("orderPackageStep2") && kind != "orderPackageStep2Parent" && !int.TryParse(o.YearOfBirth, out _))
                return Message(0, "The year of birth is needed.");
            var parent = store.AddOrder(u, o);
            return Results.Json(new
            {
                resultCode = 1,
                message = "Order received.",
                data = new { kind = o.Kind, name = o.Name, phone = o.Phone, address = o.Address, yearofbirth = o.YearOfBirth, isparent = o.IsParent, paid = false },
                parent = new { name = parent.Name, phone = parent.Phone, address = parent.Address, yearofbirth = parent.YearOfBirth, isparent = parent.IsParent },
            });
        }
    }
}
