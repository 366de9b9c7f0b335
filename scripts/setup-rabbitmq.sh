#!/bin/sh
# Starts the local RabbitMQ broker if needed and sets up the vhost/user BusBuilder.cs connects with.
set -e
if ! rabbitmqctl -q status >/dev/null 2>&1; then
    rabbitmq-server -detached
fi
i=0
until rabbitmqctl -q await_startup >/dev/null 2>&1; do
    i=$((i + 1)); [ $i -lt 60 ] || { echo "rabbitmq did not start" >&2; exit 1; }; sleep 2
done
rabbitmqctl -q add_vhost UploadQueue 2>/dev/null || true
rabbitmqctl -q add_user YOUR_USERNAME YOUR_PASSWORD 2>/dev/null || rabbitmqctl -q change_password YOUR_USERNAME YOUR_PASSWORD
rabbitmqctl -q set_permissions -p UploadQueue YOUR_USERNAME ".*" ".*" ".*"
