/*
 * Runs a small billing site in which the session key "user" holds the logged-in name. LoginOK sets
 * that key after a matching row is found in Logins, and each later action reads it to choose
 * between its view, the Restricted page for other logged-in users, or the Login page when nobody
 * is logged in. Only the name equal to the admin field may open the zone pages and add, update,
 * delete, edit or list bill records, while any logged-in user may search. All queries go through
 * the one context field, and bill amounts are priced on save from the small and large counts.
 */
using MvcApplication1.Models;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace MvcApplication1.Controllers
{
    public class HomeController : Controller
    {
        /// <summary>
        /// MVC builds a controller per request, so this context and the entities it tracks last for
        /// one request.
        /// </summary>
        DataBaseEntities2 ent = new DataBaseEntities2();
        /// <summary>
        /// Session name that grants admin access, compared by exact string match in every
        /// admin-only action.
        /// </summary>
        private string admin = "ak";

        // --------------------------------Login Session-------------------------------------

        public ActionResult Login()
        {
            // Opening the login page drops any earlier login, so returning here also logs the user
            // out.
            Session["user"] = null;
            return View();
        }

        public ActionResult LoginOK(Login login)      // Checking the Username and Password
        {
            // Both name and password must equal the posted values; the query only runs when Count
            // is called.
            var check_user = ent.Logins.Where(x => x.name == login.name && x.password == login.password);
            if (check_user.Count() > 0)
            {
                // The posted name is what gets stored, and later checks compare this string with
                // admin.
                Session["user"] = login.name;
                if ((string)Session["user"] == admin) // if admin
                {
                    return RedirectToAction("../Home/Welcome");
                }
                else     //if not admin
                {
                    return RedirectToAction("../Home/Search");
                }
            }
            else        // if not user remain at Login page
            {
                // A failed match also clears any previous login instead of keeping it.
                Session["user"] = null;
                return RedirectToAction("../Home/Login");
            }
        }

        public ActionResult Welcome()           // opens the Welcome admin page
        {
            // Three-way check shared by admin-only actions: the admin gets the view, another
            // logged-in user goes to Restricted, and a missing session goes to Login.
            if ((string)Session["user"] == admin)
            {
                return View();
            }
            else if (Session["user"] != null)
            {
                return RedirectToAction("../Home/Restricted");
            }
            return RedirectToAction("../Home/Login");
        }

        public ActionResult ContactUs()
        {
            // Any logged-in user passes here; only a missing session redirects.
            if (Session["user"] != null)
            {
                return View();
            }
            return RedirectToAction("../Home/Login");
        }
        public ActionResult Search()
        {
            if (Session["user"] != null)
            {
                return View();
            }
            return RedirectToAction("../Home/Login");
        }

        public ActionResult Restricted()                // shown when the user is not the admin
        {
            // No session check, so anonymous visitors can open this page too.
            return View();
        }

        public ActionResult AllOrders()                 // opens the All Orders page with the total of the bill records
        {
            if ((string)Session["user"] == admin)
            {
                // Amounts are added in memory with null counted as 0, for example 1760 plus null
                // plus 720 gives 2480; the records are queried again below for the model.
                float sum = 0;
                foreach (Record temp in ent.Records)
                {
                    sum += (float)(temp.amount ?? 0);

                }
                ViewBag.Total = sum;
                return View(ent.Records.ToList());
            }
            else if (Session["user"] != null)
            {
                return RedirectToAction("../Home/Restricted");
            }
            return RedirectToAction("../Home/Login");
        }

        public ActionResult Logout()                    // clears the session and opens the login page
        {
            Session["user"] = null;
            return RedirectToAction("../Home/Login");
        }

        // ------------------------------------ Zone Sessions-------------------------------------

        public ActionResult Load(Record rec)                // opens the specified zone wapper
        {
            // Exact text match on the posted zone; any other value, including null or "Zone - 6",
            // falls through to Zone5, whose own check still applies.
            if (rec.zone == "Zone - 1")
            {
                return RedirectToAction("../Home/Zone1");
            }
            else if (rec.zone == "Zone - 2")
            {
                return RedirectToAction("../Home/Zone2");
            }
            else if (rec.zone == "Zone - 3")
            {
                return RedirectToAction("../Home/Zone3");
            }
            else if (rec.zone == "Zone - 4")
            {
                return RedirectToAction("../Home/Zone4");
            }
            return RedirectToAction("../Home/Zone5");

        }
        // Open Zones
        public ActionResult Zone1()
        {
            // Each zone page repeats the same admin, Restricted, Login check as Welcome.
            if ((string)Session["user"] == admin)
            {
                return View();
            }
            else if (Session["user"] != null)
            {
                return RedirectToAction("../Home/Restricted");
            }
            return RedirectToAction("../Home/Login");
        }

        public ActionResult Zone2()
        {
            if ((string)Session["user"] == admin)
            {
                return View();
            }
            else if (Session["user"] != null)
            {
                return RedirectToAction("../Home/Restricted");
            }
            return RedirectToAction("../Home/Login");
        }

        public ActionResult Zone3()

        {
            if ((string)Session["user"] == admin)
            {
                return View();
            }
            else if (Session["user"] != null)
            {
                return RedirectToAction("../Home/Restricted");
            }
            return RedirectToAction("../Home/Login");
        }

        public ActionResult Zone4()
        {
            if ((string)Session["user"] == admin)
            {
                return View();
            }
            else if (Session["user"] != null)
            {
                return RedirectToAction("../Home/Restricted");
            }
            return RedirectToAction("../Home/Login");
        }

        public ActionResult Zone5()
        {
            if ((string)Session["user"] == admin)
            {
                return View();
            }
            else if (Session["user"] != null)
            {
                return RedirectToAction("../Home/Restricted");
            }
            return RedirectToAction("../Home/Login");
        }

        // --------------------Zone Operation Sessions-------------------------

        // No Dulplication of Bill No
        public JsonResult ValidateBillNo()
        {
            // An empty value answers true without querying; otherwise the text must parse as an
            // int or int.Parse throws.
            if (Request["checkBillNo"].Length < 1)
            {
                return Json(true, JsonRequestBehavior.AllowGet);
            }
            int billID = int.Parse(Request["checkBillNo"]);
            bool isExist;
            // The result is true when some record already has this bill number and false when none
            // does, for example an existing 101 gives true.
            var check_billID = ent.Records.Where(x => x.billNo == billID);
            if (check_billID.Count() == 0)
            {
                isExist = false;
            }
            else
            {
                isExist = true;
            }
            return Json(isExist, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Only POST requests carrying a valid anti-forgery token reach this action.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult AddRecord(Record rec)            // Adding the bill record to the database
        {
            if ((string)Session["user"] == admin)
            {
                float smalltake = 520, bigtake = 720;
                // Pricing example: small 2 and large 1 give 2*520 + 1*720 = 1760; if either count
                // is null, the lifted arithmetic makes amount null.
                rec.amount = rec.small * smalltake + rec.large * bigtake;
                // The bound record is inserted with the billNo, shopName, zone and date it was
                // posted with.
                ent.Records.Add(rec);
                ent.SaveChanges();
                return RedirectToAction("../Home/Welcome");
            }
            else if (Session["user"] != null)
            {
                return RedirectToAction("../Home/Restricted");
            }
            return RedirectToAction("../Home/Login");
        }

        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult UpdateRecord(Record rec)            // Updating the bill records
        {
            if ((string)Session["user"] == admin)
            {
                float smalltake = 520, bigtake = 720;
                // The "/" in this format is the current culture's date separator, and the
                // resulting text replaces the stored date on every matched row.
                string date = System.DateTime.Now.ToString("dd/MM/yyyy");
                rec.amount = rec.small * smalltake + rec.large * bigtake;

                // Every row sharing the posted billNo is overwritten; shopName and zone keep their
                // stored values, and if no row matches, nothing is changed.
                var check_records = ent.Records.Where(x => x.billNo == rec.billNo);
                foreach (Record temp in check_records)
                {
                    temp.orderNo = rec.orderNo;
                    temp.small = rec.small;
                    temp.large = rec.large;
                    temp.date = date;
                    temp.amount = rec.amount;
                    // Marking the entry Modified makes SaveChanges write all of its columns, not
                    // only the ones changed here.
                    ent.Entry(temp).State = System.Data.Entity.EntityState.Modified;
                }
                ent.SaveChanges();
                return RedirectToAction("../Home/AllOrders");
            }
            else if (Session["user"] != null)
            {
                return RedirectToAction("../Home/Restricted");
            }
            return RedirectToAction("../Home/Login");
        }

        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult DeleteRecord()               // Deleting the bill records
        {
            if ((string)Session["user"] == admin)
            {
                int billNo = int.Parse(Request["billNo"]);
                // First throws when no record has this bill number, and only that single matching
                // row is removed.
                Record record = ent.Records.First(x => x.billNo == billNo);
                ent.Records.Remove(record);
                ent.SaveChanges();
                return RedirectToAction("../Home/AllOrders");
            }
            else if (Session["user"] != null)
            {
                return RedirectToAction("../Home/Restricted");
            }
            return RedirectToAction("../Home/Login");
        }

        public ActionResult EditRecord()
        {
            if ((string)Session["user"] == admin)
            {
                int billNo = int.Parse(Request["billNo"]);
                // The view receives the query itself, which runs when the view enumerates it.
                var Edit_rec = ent.Records.Where(x => x.billNo == billNo);
                return View(Edit_rec);
            }
            else if (Session["user"] != null)
            {
                return RedirectToAction("../Home/Restricted");
            }
            return RedirectToAction("../Home/Login");
        }



        // --------------------Search sessions ----------------------------------

        public ActionResult SearchByName()      // Search
        {

            if (Session["user"] != null)
            {
                float sum = 0;
                List<Record> rec = new List<Record>();
                string content = Request["searchRec"];
                // Matches shops whose name contains the text or whose stored date text equals it,
                // so a date typed as dd/MM/yyyy lists that day's bills.
                var list_shop = ent.Records.Where(x => x.shopName.Contains(content) || x.date.Equals(content));
                // A missing search field gives the view a null model and leaves SubTotal unset;
                // the query is then never run.
                if (content == null)
                {
                    rec = null;
                }
                else
                {
                    foreach (Record temp in list_shop)
                    {
                        // Subtotal of the matched amounts, with null amounts counted as 0.
                        sum += (float)(temp.amount ?? 0);

                        rec.Add(temp);
                    }
                    ViewBag.SubTotal = sum;
                }
                return View(rec);
            }
            return RedirectToAction("../Home/Login");
        }
        public ActionResult SearchOrderNo()      // Search
        {

            if (Session["user"] != null)
            {
                float sum = 0;
                List<Record> rec = new List<Record>();
                string content = Request["searchRec"];
                // TryParse leaves billNo at 0 for non-numeric text, so such input searches for
                // bill number 0.
                int.TryParse(content, out int billNo);
                var list_bill = ent.Records.Where(x => x.billNo == billNo);
                if (content == null)
                {
                    rec = null;
                }
                else
                {
                    foreach (Record temp in list_bill)
                    {
                        sum += (float)(temp.amount ?? 0);

                        rec.Add(temp);
                    }
                    // SubTotal is 0 when no bill matched.
                    ViewBag.SubTotal = sum;
                }
                return View(rec);
            }
            return RedirectToAction("../Home/Login");
        }
    }
}
