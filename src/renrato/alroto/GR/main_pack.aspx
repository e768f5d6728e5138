<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>维修管理</title></head>
<body>
<h1>维修管理</h1>
<ul>
<li><a href="repappflist.aspx">维修申请单</a></li>
<li><a href="Repapprilist.aspx">维修审批单</a></li>
<li><a href="repappsendhlist.aspx">维修出货单</a></li>
<li><a href="Repapprireq.aspx">维修需求</a></li>
<li><a href="Repapprisumlist.aspx">维修审批汇总表</a></li>
<li><a href="Repapptransumlist.aspx">维修转单汇总表</a></li>
<li><a href="repappoutsumlist.aspx">维修出货汇总表</a></li>
</ul>
</body>
</html>
