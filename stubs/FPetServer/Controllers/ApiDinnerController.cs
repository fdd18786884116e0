// Plain stand-in for the FPet game server: parks, companies and dinner orders.
using FySystem.IO;
using FySystem.Net.LSTP.MC;
using System.Collections.Generic;

namespace FPetServer.Controllers
{
    public class ApiDinnerController : LSTPControllerBase
    {
        [LSTPApi]
        public void GetParks()
        {
            CSon body = new CSon(CSon.CSonTypes.Array);
            foreach (KeyValuePair<string, string> park in Store.Parks)
            {
                CSon item = new CSon(CSon.CSonTypes.Object);
                item.Add("id", park.Key);
                item.Add("pname", park.Value);
                body.Add(item);
            }
            this.Response.Body = body;
        }

        [LSTPApi]
        public void GetEnterprises(CSon data)
        {
            CSon body = new CSon(CSon.CSonTypes.Array);
            foreach (KeyValuePair<string, (string ParkId, string Name)> enterprise in Store.Enterprises)
            {
                if (enterprise.Value.ParkId != data["id"].StringValue)
                    continue;
                CSon item = new CSon(CSon.CSonTypes.Object);
                item.Add("id", enterprise.Key);
                item.Add("ename", enterprise.Value.Name);
                body.Add(item);
            }
            this.Response.Body = body;
        }

        [LSTPApi]
        public void Dinner(CSon data)
        {
            if (!Store.Enterprises.TryGetValue(data["eid"].StringValue ?? "", out (string ParkId, string Name) enterprise))
            {
                this.Response.WriteError(1, "企业不存在~");
                return;
            }
            if (string.IsNullOrWhiteSpace(data["name"].StringValue))
            {
                this.Response.WriteError(2, "请输入姓名~");
                return;
            }
            lock (Store.Orders)
                Store.Orders.Add(new Order { ename = enterprise.Name, name = data["name"].StringValue!, remark = data["remark"].StringValue ?? "" });
        }
    }
}
