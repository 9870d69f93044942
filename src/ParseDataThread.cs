/*
 * Runs parse callbacks on one dedicated worker thread so callers never block on parsing. Add
 * queues work under a lock and signals the worker. The worker dequeues one item at a time, runs
 * its handler, logs the elapsed time, and waits on the event when the queue is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public delegate void ParseDataHandler(string name, byte[] data);


class ParseDataThread
{
    class DataInfo
    {
        public string name;
        public byte[] data;
        public ParseDataHandler handler;
    }

    public ParseDataThread()
    {
        _data_list = new Queue<DataInfo>();
        _thread = new Thread(new ParameterizedThreadStart(this._ParseDataFunc));
        _has_data_event = new AutoResetEvent(false);
        _can_stop = false;
        _thread.Start();
    }

    public void Add(string name, byte[] data, ParseDataHandler handler)
    {
        DataInfo di = new DataInfo
        {
            name = name,
            data = data,
            handler = handler,
        };
        lock(_data_list) {
            _data_list.Enqueue(di);
        }
        // Signalled after the lock is released. One auto-reset wake is enough for several queued
        // items, because the worker keeps draining until the queue is empty.
        _has_data_event.Set();
    }

    public void Destroy()
    {
        _can_stop = true;
        _has_data_event.Set();
    }

    void _ParseDataFunc(object param)
    {
        Log.LogGameState("_ParseDataFunc, start");

        System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
        while(true) {
            DataInfo di = null;
            lock(_data_list) {
                if(_data_list.Count > 0) {
                    di = _data_list.Dequeue();
                }
            }
            if(di == null) {
                // The stop flag is checked only when the queue is empty, so items added before
                // Destroy are still processed.
                if(_can_stop) break;
                // The one-second timeout makes the loop recheck the queue and the stop flag even
                // without a signal.
                _has_data_event.WaitOne(1000);
            } else {
                sw.Reset();
                sw.Start();
                try {
                    // Handlers run on the worker thread. An exception is logged with its message
                    // and the loop goes on to the next item.
                    di.handler(di.name, di.data);
                } catch(Exception e) {
                    Log.LogError("parse error! name:{0}, error:{1}", di.name, e.Message);
                }
                sw.Stop();
                Log.LogGameState("_ParseDataFunc, parse, name:{0}, time:{1}", di.name, sw.ElapsedMilliseconds);
            }
        }

        Log.LogGameState("_ParseDataFunc, done");
    }

    Queue<DataInfo> _data_list;
    AutoResetEvent _has_data_event;
    Thread _thread;
    bool _can_stop;
}
