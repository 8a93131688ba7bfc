<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><title>PointWeb</title></head>
<body>PointWeb</body>
</html>
