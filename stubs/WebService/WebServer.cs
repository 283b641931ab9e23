// Stand-in for the hospital's web service (the real one can't be had here): the POST routes the
// client calls (HttpManager's Api paths), JSON in and out with LitJson, every answer
// {"result":"ok","data":…} or {"result":"<error code>","msg":"…"}. Data is kept in memory, seeded
// from seed.json (hospital accounts with their check types; no people, no reports).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using LitJson;

public class WebServer
{
    const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

    class Hospital
    {
        public string username, password, id, name, description, contact_phone, contact_name, address, create_time, check_type;
        public int balance, mode;
        public JsonData checkTypeList;
    }

    class People
    {
        public string id, hospitalId, name, phone, sex, birthday;
    }

    class Report
    {
        public int id;
        public string hospitalId, peopleId;
        public DateTime createTime;
        public JsonData content; // 提交前为 null
    }

    /// <summary>请求有误：result 为 code，msg 为提示文字。</summary>
    class ApiError : Exception
    {
        public readonly string Code;
        public readonly int Status;
        public ApiError(string code, string msg, int status = 200) : base(msg) { Code = code; Status = status; }
    }

    readonly object gate = new object();
    readonly List<Hospital> hospitals = new List<Hospital>();
    readonly List<People> peoples = new List<People>();
    readonly List<Report> reports = new List<Report>();
    readonly Dictionary<string, Func<JsonData, JsonData>> routes;
    int nextPeopleId = 1, nextReportId = 1;
    HttpListener listener;
    Thread thread;

    public WebServer(string seedPath)
    {
        JsonData seed = JsonMapper.ToObject(File.ReadAllText(seedPath, Encoding.UTF8));
        foreach (JsonData h in seed["hospitals"])
        {
            hospitals.Add(new Hospital
            {
                username = (string)h["username"], password = (string)h["password"], id = (string)h["id"],
                name = (string)h["name"], description = (string)h["description"],
                contact_phone = (string)h["contact_phone"], contact_name = (string)h["contact_name"],
                address = (string)h["address"], create_time = (string)h["create_time"],
                balance = (int)h["balance"], mode = (int)h["mode"], check_type = (string)h["check_type"],
                checkTypeList = h["checkTypeList"],
            });
        }
        routes = new Dictionary<string, Func<JsonData, JsonData>>
        {
            { "/api/login", Login },
            { "/api/searchPeople", SearchPeople },
            { "/api/addPeople", AddPeople },
            { "/api/editPeople", EditPeople },
            { "/api/editPassword", EditPassword },
            { "/api/check", Check },
            { "/api/postReport", PostReport },
            { "/api/getAllReport", GetAllReport },
            { "/api/getReport", GetReport },
            { "/api/searchCheck", SearchCheck },
        };
    }

    /// <summary>在 http://127.0.0.1:port/ 上开始监听（后台线程逐个处理请求）。</summary>
    public void Start(int port)
    {
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        HttpListener l = listener;
        thread = new Thread(() => Serve(l)) { IsBackground = true, Name = "WebServer" };
        thread.Start();
    }

    public void Stop()
    {
        if (listener == null)
            return;
        listener.Close();
        thread.Join(2000);
        listener = null;
    }

    /// <summary>设置医院账号的余额（可用检查次数）。只供测试在进程内调用，没有对应的接口。</summary>
    public void SetBalance(string userId, int balance)
    {
        if (balance < 0)
            throw new ArgumentOutOfRangeException(nameof(balance));
        lock (gate)
        {
            Hospital h = hospitals.FirstOrDefault(x => x.id == userId);
            if (h == null)
                throw new ArgumentException("没有该医院账号: " + userId, nameof(userId));
            h.balance = balance;
        }
    }

    void Serve(HttpListener l)
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = l.GetContext(); }
            catch (Exception) { return; } // 已停止
            try { Handle(context); }
            catch (Exception e) { Console.WriteLine("请求处理失败: " + e.Message); }
        }
    }

    void Handle(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        int status = 200;
        JsonData answer = new JsonData();
        try
        {
            Func<JsonData, JsonData> route;
            if (!routes.TryGetValue(path, out route))
                throw new ApiError("not_found", "接口不存在", 404);
            if (context.Request.HttpMethod != "POST")
                throw new ApiError("method_not_allowed", "只支持POST请求", 405);
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            JsonData request;
            try { request = JsonMapper.ToObject(body); }
            catch (Exception) { throw new ApiError("bad_json", "请求数据格式错误", 400); }
            if (request == null || !request.IsObject)
                throw new ApiError("bad_json", "请求数据格式错误", 400);
            JsonData data;
            lock (gate)
                data = route(request);
            answer["result"] = "ok";
            answer["data"] = data;
        }
        catch (ApiError e)
        {
            status = e.Status;
            answer["result"] = e.Code;
            answer["msg"] = e.Message;
        }
        catch (Exception e)
        {
            status = 500;
            answer["result"] = "server_error";
            answer["msg"] = "服务器错误";
            Console.WriteLine(e);
        }
        byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJson());
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.OutputStream.Close();
        Console.WriteLine(DateTime.Now.ToString(TimeFormat, CultureInfo.InvariantCulture) + " " +
            context.Request.HttpMethod + " " + path + " " + status + " " + (string)answer["result"]);
    }

    // ---- 路由 ----

    JsonData Login(JsonData q)
    {
        string username = Str(q, "username"), password = Str(q, "password");
        Hospital h = hospitals.FirstOrDefault(x => x.username == username);
        if (h == null || h.password != password)
            throw new ApiError("login_failed", "用户名或密码错误");
        JsonData d = new JsonData();
        d["id"] = h.id;
        d["name"] = h.name;
        d["description"] = h.description;
        d["contact_phone"] = h.contact_phone;
        d["contact_name"] = h.contact_name;
        d["address"] = h.address;
        d["create_time"] = h.create_time;
        d["balance"] = h.balance;
        d["mode"] = h.mode;
        d["check_type"] = h.check_type;
        d["checkTypeList"] = h.checkTypeList;
        return d;
    }

    JsonData SearchPeople(JsonData q)
    {
        Hospital h = HospitalOf(q);
        JsonData list = NewArray();
        foreach (People p in peoples.Where(x => x.hospitalId == h.id))
        {
            JsonData d = new JsonData();
            d["id"] = p.id;
            d["name"] = p.name;
            d["phone"] = p.phone;
            d["sex"] = p.sex;
            d["birthday"] = p.birthday;
            list.Add(d);
        }
        return list;
    }

    JsonData AddPeople(JsonData q)
    {
        Hospital h = HospitalOf(q);
        People p = new People { hospitalId = h.id };
        FillPeople(p, q);
        p.id = (nextPeopleId++).ToString(CultureInfo.InvariantCulture);
        peoples.Add(p);
        return "注册成功";
    }

    JsonData EditPeople(JsonData q)
    {
        Hospital h = HospitalOf(q);
        People p = PeopleOf(h, q);
        People edited = new People();
        FillPeople(edited, q);
        p.name = edited.name; p.phone = edited.phone; p.sex = edited.sex; p.birthday = edited.birthday;
        return "修改成功";
    }

    JsonData EditPassword(JsonData q)
    {
        Hospital h = HospitalOf(q);
        string oldPassword = Str(q, "oldPassword"), newPassword = Str(q, "newPassword");
        if (h.password != oldPassword)
            throw new ApiError("password_error", "原密码错误");
        if (string.IsNullOrEmpty(newPassword))
            throw new ApiError("param_error", "新密码不能为空");
        h.password = newPassword;
        return "修改成功";
    }

    /// <summary>开一份检查报告并扣一次余额；余额不足时 reportId 为 -1，余额不变。</summary>
    JsonData Check(JsonData q)
    {
        Hospital h = HospitalOf(q);
        People p = PeopleOf(h, q);
        int reportId = -1;
        if (h.balance > 0)
        {
            h.balance--;
            Report r = new Report { id = nextReportId++, hospitalId = h.id, peopleId = p.id, createTime = DateTime.Now };
            reports.Add(r);
            reportId = r.id;
        }
        JsonData d = new JsonData();
        d["hospital"] = new JsonData();
        d["hospital"]["balance"] = h.balance;
        d["report"] = new JsonData();
        d["report"]["reportId"] = reportId;
        return d;
    }

    JsonData PostReport(JsonData q)
    {
        Hospital h = HospitalOf(q);
        People p = PeopleOf(h, q);
        int reportId = Int(q, "reportId");
        Report r = reports.FirstOrDefault(x => x.id == reportId && x.hospitalId == h.id && x.peopleId == p.id);
        if (r == null)
            throw new ApiError("report_not_found", "报告不存在");
        JsonData content = ((IDictionary)q).Contains("report") ? q["report"] : null;
        if (content == null)
            throw new ApiError("param_error", "报告内容为空");
        r.content = content;
        return "提交成功";
    }

    /// <summary>该人已提交的报告，新的在前。</summary>
    JsonData GetAllReport(JsonData q)
    {
        Hospital h = HospitalOf(q);
        People p = PeopleOf(h, q);
        JsonData list = NewArray();
        foreach (Report r in reports.Where(x => x.peopleId == p.id && x.content != null).OrderByDescending(x => x.id))
        {
            JsonData d = new JsonData();
            d["id"] = r.id;
            d["create_time"] = r.createTime.ToString(TimeFormat, CultureInfo.InvariantCulture);
            list.Add(d);
        }
        return list;
    }

    JsonData GetReport(JsonData q)
    {
        Hospital h = HospitalOf(q);
        int reportId = Int(q, "reportId");
        Report r = reports.FirstOrDefault(x => x.id == reportId && x.hospitalId == h.id && x.content != null);
        if (r == null)
            throw new ApiError("report_not_found", "报告不存在");
        JsonData d = new JsonData();
        d["report"] = r.content;
        d["create_time"] = r.createTime.ToString(TimeFormat, CultureInfo.InvariantCulture);
        return d;
    }

    /// <summary>时间段 [startTime, endTime) 内开出的检查；"24:00:00" 即当天结束。</summary>
    JsonData SearchCheck(JsonData q)
    {
        Hospital h = HospitalOf(q);
        DateTime start = Time(Str(q, "startTime")), end = Time(Str(q, "endTime"));
        JsonData list = NewArray();
        foreach (Report r in reports.Where(x => x.hospitalId == h.id && x.createTime >= start && x.createTime < end))
        {
            People p = peoples.First(x => x.id == r.peopleId);
            JsonData d = new JsonData();
            d["id"] = r.id;
            d["create_time"] = r.createTime.ToString(TimeFormat, CultureInfo.InvariantCulture);
            d["hospital"] = h.name;
            d["people"] = p.id;
            d["name"] = p.name;
            d["birthday"] = p.birthday;
            list.Add(d);
        }
        return list;
    }

    // ---- 读取请求字段 ----

    Hospital HospitalOf(JsonData q)
    {
        string userId = Str(q, "userId");
        Hospital h = hospitals.FirstOrDefault(x => x.id == userId);
        if (h == null)
            throw new ApiError("user_not_found", "医院账号不存在");
        return h;
    }

    People PeopleOf(Hospital h, JsonData q)
    {
        string peopleId = Str(q, "peopleId");
        People p = peoples.FirstOrDefault(x => x.id == peopleId && x.hospitalId == h.id);
        if (p == null)
            throw new ApiError("people_not_found", "用户不存在");
        return p;
    }

    static void FillPeople(People p, JsonData q)
    {
        p.name = Str(q, "name");
        p.phone = Str(q, "phone");
        p.birthday = Str(q, "birthDay");
        p.sex = Field(q, "sex").IsString ? (string)q["sex"] : Int(q, "sex").ToString(CultureInfo.InvariantCulture);
        if (p.name.Trim() == "" || p.phone.Trim() == "" || p.birthday.Trim() == "" || p.sex == "")
            throw new ApiError("param_error", "信息填写不完整");
        DateTime birthday;
        if (!DateTime.TryParseExact(p.birthday, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthday))
            throw new ApiError("param_error", "出生日期格式错误");
    }

    static JsonData Field(JsonData q, string key)
    {
        JsonData v = ((IDictionary)q).Contains(key) ? q[key] : null;
        if (v == null)
            throw new ApiError("param_error", "缺少参数 " + key);
        return v;
    }

    static string Str(JsonData q, string key)
    {
        JsonData v = Field(q, key);
        if (!v.IsString)
            throw new ApiError("param_error", "参数 " + key + " 应为字符串");
        return (string)v;
    }

    static int Int(JsonData q, string key)
    {
        JsonData v = Field(q, key);
        if (v.IsInt)
            return (int)v;
        if (v.IsLong && (long)v >= int.MinValue && (long)v <= int.MaxValue)
            return (int)(long)v;
        throw new ApiError("param_error", "参数 " + key + " 应为整数");
    }

    /// <summary>"yyyy-MM-dd HH:mm:ss"；时间为 24:00:00 时是次日零点。</summary>
    static DateTime Time(string s)
    {
        DateTime t;
        if (s.EndsWith(" 24:00:00") &&
            DateTime.TryParseExact(s.Substring(0, s.Length - 9), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out t))
            return t.AddDays(1);
        if (DateTime.TryParseExact(s, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out t))
            return t;
        throw new ApiError("param_error", "时间格式错误");
    }

    static JsonData NewArray()
    {
        JsonData list = new JsonData();
        list.SetJsonType(JsonType.Array);
        return list;
    }
}
