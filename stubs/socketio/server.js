// Stand-in for the Socket.IO server the debug panel (SocketIOTest) connects to: socket.io on
// 127.0.0.1, sending a "message" event to each client that connects.
// Usage: node server.js PORT   (prints "listening on http://127.0.0.1:PORT/" when ready; with
// port 0 it takes a free one)
const http = require("http");
const { Server } = require("socket.io");

const port = Number(process.argv[2] || 0);
const httpServer = http.createServer();
const io = new Server(httpServer);

io.on("connection", (socket) => {
  console.log("connected " + socket.id);
  socket.emit("message", "welcome " + socket.id);
  socket.on("disconnect", (reason) => console.log("disconnected " + socket.id + " " + reason));
});

httpServer.listen(port, "127.0.0.1", () => {
  console.log("listening on http://127.0.0.1:" + httpServer.address().port + "/");
});
