<html>page</html>
